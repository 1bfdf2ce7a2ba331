// Stand-in for the host's utility library (DRAVEVIO.PCM.Utility): tool exceptions and messages are
// not thrown but written to the host's log, which the host shows to the user. Here the log is a
// list in memory, echoed to standard error.
using System;
using System.Collections;

namespace DRAVEVIO.PCM.Utility.Logging
{
	public enum Category { NoPersistance, Initialization, Debug, Fatal }

	/// <summary>The host's message log.</summary>
	public static class PCMLog
	{
		public static readonly ArrayList Entries = new ArrayList();

		public static void Write(Category category, string text)
		{
			string entry = category + ": " + text;
			Entries.Add(entry);
			Console.Error.WriteLine("[log] " + entry);
		}
	}
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
	using DRAVEVIO.PCM.Utility.Logging;

	/// <summary>Creating the exception reports it in the log; callers do not throw it.</summary>
	public class PCMToolException : Exception
	{
		public PCMToolException(string message) : this(message, Category.NoPersistance)
		{
		}

		public PCMToolException(string message, Category category) : base(message)
		{
			PCMLog.Write(category, message);
		}

		public PCMToolException(Exception inner) : base(inner.Message, inner)
		{
			PCMLog.Write(Category.NoPersistance, inner.Message);
		}
	}

	/// <summary>Creating a message writes it to the log.</summary>
	public class PCMToolMessage
	{
		public PCMToolMessage(string message, Category category) : this(message, category, "", "")
		{
		}

		public PCMToolMessage(string message, Category category, string source, string objectName)
		{
			PCMLog.Write(category, message + (objectName == "" ? "" : " (" + objectName + ")"));
		}
	}
}
