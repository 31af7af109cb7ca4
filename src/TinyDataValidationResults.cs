using System;
using System.Collections.Generic;

/// <summary>
/// What a data file's Validate found: every message in the order it was added. The data is valid
/// when none of them is an error.
/// </summary>
[Serializable]
public class TinyDataValidationResults
{
	public readonly List<TinyDataMessage> messages;

	public TinyDataValidationResults(List<TinyDataMessage> messages)
	{
		this.messages = messages ?? new List<TinyDataMessage>();
	}

	public int ErrorCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < messages.Count; ++i)
			{
				if (messages[i].severity == eTinyDataMessageSeverity.Error)
				{
					++count;
				}
			}
			return count;
		}
	}

	public bool IsValid
	{
		get { return ErrorCount == 0; }
	}

	public override string ToString()
	{
		return string.Join("\n", messages);
	}
}
