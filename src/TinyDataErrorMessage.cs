using System;

/// <summary>
/// A validation message that makes the data invalid.
/// </summary>
[Serializable]
public class TinyDataErrorMessage : TinyDataMessage
{
	public TinyDataErrorMessage(string message) : base(eTinyDataMessageSeverity.Error, message)
	{
	}
}
