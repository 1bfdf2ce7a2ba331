using System;
using System.Windows.Forms;
using System.Resources;

using DRAVEVIO.PCM.ObjectTypes.FI.REU;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{
	/// <summary>
	/// This class implements shared functionality used by several different classes. 
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// Converts a chained exception into a string by putting all non-
		/// empty exception texts together, separated by a newline. 
		/// </summary>
		/// <param name="exception"></param>
		/// <returns></returns>
		public static string GetInnerErrors(System.Exception exception)
		{
			string innerExceptionText = "";

			while(exception != null)
			{
				if (innerExceptionText.Equals("") && !exception.Message.Equals(""))
					innerExceptionText = exception.Message;
				else if (!exception.Message.Equals(""))
					innerExceptionText += "\n" + exception.Message;
				exception = exception.InnerException;
			}
			return innerExceptionText;
		}
	}
}
