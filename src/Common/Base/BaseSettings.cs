using System;
using System.IO;
using System.Xml.Serialization;
using Dratavo.Logging;

namespace Dratavo.Common.Base
{
	/// <summary>
	/// Settings kept as XML in the data folder, in a file named after the type less "Settings".
	/// </summary>
	public abstract class BaseSettings<T> where T : BaseSettings<T>, new()
	{
		private static readonly object _syncRoot = new object();
		private static T _instance;

		#region Public Static Properties
		/// <summary>
		/// Loaded from the data folder on first use; a missing or unreadable file gives new settings.
		/// </summary>
		public static T Instance
		{
			get
			{
				lock (_syncRoot)
				{
					if (_instance == null)
					{
						_instance = Load();
					}
					return _instance;
				}
			}
		}
		#endregion

		#region Public Instance Properties
		[XmlIgnore]
		public string SettingsFileName
		{
			get { return typeof(T).Name.Replace("Settings", "") + ".settings"; }
		}

		private static string FilePath
		{
			get { return Path.Combine(Dratavo.Radium.RadiumApp.DataPath, new T().SettingsFileName); }
		}
		#endregion

		#region Public Instance Methods
		public void Save()
		{
			lock (_syncRoot)
			{
				Directory.CreateDirectory(Dratavo.Radium.RadiumApp.DataPath);
				using (var stream = File.Create(FilePath))
				{
					new XmlSerializer(typeof(T)).Serialize(stream, this);
				}
			}
		}
		#endregion

		private static T Load()
		{
			try
			{
				if (File.Exists(FilePath))
				{
					using (var stream = File.OpenRead(FilePath))
					{
						return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unable to load " + FilePath);
			}
			return new T();
		}
	}
}
