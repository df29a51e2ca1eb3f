using System;
using System.IO;
using System.Xml.Serialization;

public static class XmlFileReader
{
	/// <summary>
	/// Reads a T from the XML file at path; null, with a trace line, when the file is missing or
	/// cannot be read as a T.
	/// </summary>
	public static T Read<T>(string path) where T : class
	{
		try
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}
		catch (Exception e)
		{
			Assertions.Trace(e.ToString());
			return null;
		}
	}
}
