/*
 * Appends a record of an exception to an XML log file in the application data folder. WriteError
 * loads the existing log, or builds a skeleton with CreateBasicXml when the file does not exist.
 * It then clones the first entry element as a template, fills the clone's seven child elements,
 * appends it to the root and saves the file. Any other failure while loading shows a message box
 * and writes nothing. The static methods do not use the instance fields or constructors.
 */
using System;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Weltalor.Misc;
using System.Reflection;

namespace Weltalor.Misc
{
	/// <summary>
	/// A class that encapsulates an error.
	/// </summary>
	public class ErrorHandler
	{
		string _strErrorMessage;
		string _strDetails;
		string _strClassName;
		string _strMethodName;
		DateTime _dtOccurrenceTime = new DateTime();

		public ErrorHandler() { }

		/// <summary>
		/// Overloaded Constructor
		/// </summary>
		/// <param name="time">Time when occured</param>
		/// <param name="className">class name</param>
		/// <param name="methodName">Method Name</param>
		/// <param name="errorMessage">Error Message</param>
		/// <param name="details">Details abt the error, if any</param>
		public ErrorHandler(DateTime time, string className, string methodName, string errorMessage, string details)
		{
			_dtOccurrenceTime = time;
			_strClassName = className;
			_strDetails = details;
			_strErrorMessage = errorMessage;
			_strMethodName = methodName;
		}

		public static void WriteError(Exception ex)
		{
			WriteError(ex, "");
		}

		public static void WriteError(Exception ex, string extraInfo)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, Load does not fetch external resources that the log file
			// refers to.
			doc.XmlResolver = null;

			string fileOut = Extensions.GetAppDataPath(true) + Strings.LogFileName;
			// deserialize
			try
			{
				doc.Load(fileOut);
			}
			catch (FileNotFoundException)
			{
				doc = CreateBasicXml();
			}
			catch (Exception ex1)
			{
				MessageBox.Show(ex1.Message, "Error trying to log an exception");
				return;
			}

			XmlNode newError;
			// ChildNodes[0] is the XML declaration and ChildNodes[1] is the root, so the file must
			// keep that order and at least one entry to clone.
			XmlNode b = doc.ChildNodes[1].ChildNodes[0];
			newError = b.CloneNode(true);
		
			// gather more data
			StackTrace st = new StackTrace();
			// Frame 1 is the caller of this method; a call through the one-argument overload
			// has its caller one frame further.
			StackFrame sf = st.GetFrame(1);
			if (sf.GetMethod().DeclaringType == typeof(ErrorHandler))
				sf = st.GetFrame(2);
			MethodBase method = sf.GetMethod();

			// The child indexes follow the template order: datetime, filename, methodbase,
			// methodname, targetname, message, stacktrace. The filename slot receives extraInfo.
			newError.ChildNodes[0].InnerText = DateTime.Now.ToString();
			newError.ChildNodes[1].InnerText = extraInfo;
			newError.ChildNodes[2].InnerText = method.DeclaringType.FullName;
			newError.ChildNodes[3].InnerText = method.Name;
			if (ex.TargetSite != null)
				newError.ChildNodes[4].InnerText = ex.TargetSite.Name;
			else
				newError.ChildNodes[4].InnerText = "Target site not set";

			newError.ChildNodes[5].InnerText = ex.Message;
			newError.ChildNodes[6].InnerText = ex.StackTrace;

			doc.ChildNodes[1].AppendChild(newError);

			doc.Save(fileOut);
			doc.RemoveAll();
		}

		/// <summary>
		/// Builds a log holding one empty entry that serves as the clone template. Because the
		/// template is saved along with the records, the first entry in the file stays blank.
		/// </summary>
		private static XmlDocument CreateBasicXml()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(" <log>"
				+ "   <entry>"
				+ "   <datetime />"
				+ "    <filename />"
				+ "    <methodbase />"
				+ "     <methodname />"
				+ "    <targetname />"
				+ "    <message />"
				+ "    <stacktrace />"
				+ "   </entry>"
				+ " </log>");
			// Inserting the declaration before the root makes it child 0, which is why WriteError
			// reads the root at index 1.
			XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			doc.InsertBefore(decl, doc.DocumentElement);
			return doc;
		}
	}
}
