/*
 * Checks that every Language value, plus an out-of-range 99, maps to an embedded resource whose
 * text contains a ResourceDictionary. Unknown values and the current interface language both fall
 * back to the English file, and the enum's values plus 99 give 13 distinct names.
 */
using System;
using System.IO;
using System.Linq;
using WifiCam;
using Xunit;

public class LocalizationTests
{
	[Fact]
	public void EveryLanguageMapsToAnEmbeddedDictionary()
	{
		Language[] languages = Enum.GetValues(typeof(Language)).Cast<Language>().Concat(new[] { (Language)99 }).ToArray();
		string[] names = languages.Select(Module1.GetMessageDictionaryFile).ToArray();
		Assert.Equal(13, names.Distinct().Count());
		Assert.Equal("MessageDictionaryEN.xaml", Module1.GetMessageDictionaryFile((Language)99));
		Assert.Equal("MessageDictionaryEN.xaml", Module1.GetMessageDictionaryFile(InterfaceLanguage.Current));
		foreach (string name in names)
		{
			using (Stream stream = typeof(Module1).Assembly.GetManifestResourceStream(name))
			{
				Assert.Contains("ResourceDictionary", new StreamReader(stream).ReadToEnd());
			}
		}
	}
}
