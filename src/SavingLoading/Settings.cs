/*
 * Loads Settings from settings.xml under the roaming application-data folder through the
 * LoadFromXml extension.
 */
using System;
using Weltalor.Misc;

namespace Weltalor.SavingLoading
{
	[Serializable]
	public class Settings
	{
		public string CurrentLanguage
		{
			get;
			set;
		}

		public static Settings Load()
		{
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Tobin\\";

			return (Settings)(folderPath + "settings.xml").LoadFromXml(typeof(Settings));
		}
	}
}
