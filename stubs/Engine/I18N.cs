// Stand-in for Honeti's I18N: looks a key up in the game's language file, the text asset
// Resources/Languages/English ("key=value" a line). Not the library; a small replacement.
using System.Collections.Generic;
using UnityEngine;

namespace Honeti
{
	public class I18N
	{
		static I18N loaded;
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static I18N instance
		{
			get
			{
				if (loaded == null) loaded = new I18N();
				return loaded;
			}
		}

		I18N()
		{
			TextAsset mFile = Resources.Load<TextAsset>("Languages/English");
			foreach (string mLine in mFile.text.Split('\n'))
			{
				int mAt = mLine.IndexOf('=');
				if (mAt > 0) values[mLine.Substring(0, mAt).Trim()] = mLine.Substring(mAt + 1).Trim();
			}
		}

		// An unknown key is shown as it is.
		public string getValue(string key)
		{
			string mValue;
			return values.TryGetValue(key, out mValue) ? mValue : key;
		}
	}
}
