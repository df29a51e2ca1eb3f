/*
 * Loads a XAML ResourceDictionary from an embedded resource chosen by the current interface
 * language, once per process in the static constructor, and looks up strings in it by key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Markup;

internal class Localizer {
	static ResourceDictionary dictionary;
	/// <summary>
	/// If this constructor throws, every later use of Localizer throws TypeInitializationException.
	/// </summary>
	static Localizer() {
		WifiCam.Language language = WifiCam.InterfaceLanguage.Current;
		Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Module1.GetMessageDictionaryFile(language));
		Localizer.dictionary = XamlReader.Load(stream) as ResourceDictionary;
		stream.Dispose();
		Assertions.Trace("Lang = " + (language));
		Assertions.Trace("Dict = " + Module1.GetMessageDictionaryFile(language));
	}
	/// <summary>
	/// Returns an empty string when the dictionary is null or the lookup throws, and the exception
	/// is traced. Otherwise it returns the entry cast with as, which is null for a non-string
	/// entry.
	/// </summary>
	public static string Translate(string key) {
		string result = "";
		try
		{
			if (Localizer.dictionary != null)
			{
				result = (Localizer.dictionary[key] as string);
			}
		}
		catch (Exception ex)
		{
			Assertions.Trace(ex.ToString());
		}
		return result;
	}
}
