using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Structure
{
	/// <summary>
	/// The tool's options: keys and their values as invariant text, index by index.
	/// </summary>
	[Serializable]
	public class ToolSettings
	{
		public string[] Keys = new string[0];
		public string[] Values = new string[0];
	}

	/// <summary>
	/// Reads and writes the tool's options, kept in ToolSettings.xml in the user's application-data
	/// folder.
	/// </summary>
	public static class ToolSettingsAccess
	{
		private static ToolSettings _settings;

		private static string SettingsPath
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvreZa", "ToolSettings.xml");
			}
		}

		private static ToolSettings Settings
		{
			get
			{
				if (_settings == null)
				{
					_settings = new ToolSettings();
					try
					{
						if (System.IO.File.Exists(SettingsPath))
						{
							using (var stream = System.IO.File.OpenRead(SettingsPath))
							{
								_settings = (ToolSettings)new XmlSerializer(typeof(ToolSettings)).Deserialize(stream);
							}
						}
					}
					catch (Exception)
					{
						// An unreadable file counts as no options.
					}
				}
				return _settings;
			}
		}

		/// <summary>
		/// The option's value, or the default when it is missing or cannot be read as a T.
		/// </summary>
		public static T GetOptionSave<T>(string key, T defaultValue)
		{
			int index = Array.IndexOf(Settings.Keys, key);
			if (index < 0)
			{
				return defaultValue;
			}
			try
			{
				if (typeof(T) == typeof(DateTime))
				{
					return (T)(object)DateTime.Parse(Settings.Values[index], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				}
				return (T)Convert.ChangeType(Settings.Values[index], typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public static void SetOption(string key, object value)
		{
			string text = value is DateTime
				? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)
				: Convert.ToString(value, CultureInfo.InvariantCulture);
			int index = Array.IndexOf(Settings.Keys, key);
			if (index < 0)
			{
				Settings.Keys = Settings.Keys.Concat(key);
				Settings.Values = Settings.Values.Concat(text);
			}
			else
			{
				Settings.Values[index] = text;
			}
		}

		public static void SaveSettings()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
			using (var stream = System.IO.File.Create(SettingsPath))
			{
				new XmlSerializer(typeof(ToolSettings)).Serialize(stream, Settings);
			}
		}

		private static string[] Concat(this string[] array, string item)
		{
			var result = new string[array.Length + 1];
			array.CopyTo(result, 0);
			result[array.Length] = item;
			return result;
		}
	}
}
