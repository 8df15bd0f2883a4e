using System;

namespace Structure
{
	/// <summary>Class for xml de/serialization of update information file</summary>
	[Serializable]
	public class UpdateInformation
	{
		public string Version = string.Empty; // (optional) Verion du programme
		public string Text = string.Empty; // (optional) urspruenglich HTML-Text, wird neu nur noch als einfacher Text dargestellt 
		public string UpdateURL = string.Empty; // (optional) URL als Alternative zur Anzeige (kann man sich durch diese URL eine z.B. definierte Kunden-ID generieren lassen...!!)
		public int Priority = 5; // (optional) falls kein Text vorhanden ist wird ab der hoechsten Priority gesucht, ob ein Text fuer ein entsprechendes LanguageTyp vorhanden
		public string CheckSum = string.Empty; // ein MD5-String zur Ueberpruefung
	}

	[Serializable]
	public class UpdateInformation2 : UpdateInformation
	{
		public ToolSettings ExtendedSettings = new ToolSettings();
	}

	/// <summary>
	/// Options are kept as two parallel arrays so they serialize as plain fields. The keys at index
	/// i and the values at index i belong together.
	/// </summary>
	[Serializable]
	public class UpdateInformation2b : UpdateInformation // extendend by an options list
	{
		private string[] Keys = null;
		private object[] Values = null;

		/// <summary>
		/// Lookup is a linear search, with exact and case-sensitive comparison. Returns null both
		/// for a key that is missing and for a stored null.
		/// </summary>
		public object GetOption( string key )
		{
			if ( Keys != null && Values != null )
				for ( int i = 0; i < Keys.Length; i++ )
					if ( Keys[ i ] == key )
						return Values[ i ];
			return null;
		}

		/// <summary>
		/// An existing key is overwritten. A new key grows both arrays by one and copies them, so
		/// each addition costs O(n).
		/// </summary>
		public void SetOption( string key, object value )
		{
			if ( Keys != null && Values != null )
				for ( int i = 0; i < Keys.Length; i++ )
					if ( Keys[ i ] == key )
					{
						Values[ i ] = value;
						return;
					}

			string[] tKeys;
			object[] tValues;
			if ( Keys != null && Values != null )
			{
				tKeys = new string[ Keys.Length + 1 ];
				tValues = new object[ Values.Length + 1 ];
				Keys.CopyTo( tKeys, 0 );
				Values.CopyTo( tValues, 0 );
			}
			else
			{
				tKeys = new string[ 1 ];
				tValues = new object[ 1 ];
			}
			tKeys[ tKeys.Length - 1 ] = key;
			tValues[ tValues.Length - 1 ] = value;
			Keys = tKeys;
			Values = tValues;
		}

		public void ClearOptions()
		{
			Keys = null;
			Values = null;
		}
	}
}
