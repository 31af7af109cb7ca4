using System;

/// <summary>
/// One line of a data file's validation report, with how serious it is.
/// </summary>
[Serializable]
public class TinyDataMessage
{
	public eTinyDataMessageSeverity severity;
	public string message;

	public TinyDataMessage(eTinyDataMessageSeverity severity, string message)
	{
		this.severity = severity;
		this.message = message;
	}

	public override string ToString()
	{
		return severity + ": " + message;
	}
}
