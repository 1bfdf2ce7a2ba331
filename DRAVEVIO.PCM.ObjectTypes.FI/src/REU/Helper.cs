/*
 * Joins the non-empty messages of an exception and all its inner exceptions into one
 * newline-separated string, outermost message first.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.REU
{
	public class Helper
	{
		public static string GetInnerErrors(Exception exception)
		{			
			string text="";
			while(exception!=null)
			{
				if(text.Equals("") && !exception.Message.Equals(""))
					text=exception.Message;
				else if(!exception.Message.Equals(""))
					text+="\n"+exception.Message;
				exception=exception.InnerException;
			}
			return text;
		}
	}
}
