namespace WifiCam
{
	/// <summary>
	/// The language the user chose for the interface; English until one is chosen.
	/// </summary>
	public static class InterfaceLanguage
	{
		public static Language Current { get; set; } = Language.English;
	}
}
