/*
 * Open reads the whole file into a map of sections to keys, replacing what an earlier Open read;
 * the int and double ReadValue go through the string one with a null default, so a missing key and
 * an unparsable value both give their own default.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Reads an INI file of "[section]" lines and "key=value" lines; ReadValue gives the default where
/// the key is missing or its value does not parse.
/// </summary>
public class QuanoRia_INIParser {
	Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

	public void Open(string path) {
		_sections.Clear();
		Dictionary<string, string> section = null;
		foreach (string raw in File.ReadAllLines(path)) {
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.StartsWith("[") && line.EndsWith("]")) {
				string name = line.Substring(1, line.Length - 2).Trim();
				if (!_sections.TryGetValue(name, out section)) {
					section = new Dictionary<string, string>();
					_sections.Add(name, section);
				}
			}
			else if (section != null && eq > 0) {
				// Key and value are trimmed, and a repeated key keeps its last value; lines before
				// any header, or with '=' missing or first, are skipped.
				section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}
	}

	public string ReadValue(string section, string key, string def) {
		Dictionary<string, string> keys;
		string value;
		if (_sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value))
			return value;
		return def;
	}

	public int ReadValue(string section, string key, int def) {
		int value;
		return int.TryParse(ReadValue(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
	}

	public double ReadValue(string section, string key, double def) {
		double value;
		// Parses with the invariant culture, so "1.5" gives 1.5 on any locale while "1,5" gives
		// def.
		return double.TryParse(ReadValue(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
	}
}
