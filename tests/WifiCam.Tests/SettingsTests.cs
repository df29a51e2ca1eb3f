/*
 * Checks camera status and viewer settings. Pan/tilt support is derived from a parsed hello reply
 * and the stabilization switch. Change notifications fire only for new values. The viewer settings
 * file is loaded from the user's documents folder. Credential text that is not cipher text reads
 * back as null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using WifiCam;
using WifiCam.VirtualCam;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// The JSON reply is deserialized into the client's HelloInfo, which is where HttpCamStatus
	/// reads its capabilities from.
	/// </summary>
	private static HttpCamStatus StatusFor(string helloReply)
	{
		DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(HttpCamHelloInfo));
		using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(helloReply)))
		{
			return new HttpCamStatus(new CameraClient { HelloInfo = (HttpCamHelloInfo)serializer.ReadObject(stream) });
		}
	}

	[Fact]
	public void CanPanTiltFollowsTheHelloReply()
	{
		// Mechanical pan/tilt always counts. Digital pan/tilt counts while DIS is "OFF" but not
		// while it is "ON". An NG reply or a client without hello info gives false.
		Assert.True(StatusFor("{\"Result\":\"OK\",\"Data\":{\"HasMechaPanTilt\":true,\"HasDigitalPanTilt\":false}}").CanPanTilt);
		HttpCamStatus digital = StatusFor("{\"Result\":\"OK\",\"Data\":{\"HasMechaPanTilt\":false,\"HasDigitalPanTilt\":true}}");
		digital.DIS = "ON";
		Assert.False(digital.CanPanTilt);
		digital.DIS = "OFF";
		Assert.True(digital.CanPanTilt);
		Assert.False(StatusFor("{\"Result\":\"NG\"}").CanPanTilt);
		Assert.False(new HttpCamStatus(new CameraClient()).CanPanTilt);
	}

	[Fact]
	public void PropertyChangedIsRaisedOnlyForNewValues()
	{
		HttpCamStatus status = new HttpCamStatus(new CameraClient());
		List<string> names = new List<string>();
		status.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
		status.BatteryLevel = 80;
		status.BatteryLevel = 80;
		status.DeciZoomPosition = 25;
		// Repeating 80 raises nothing. DeciZoomPosition also raises DeciZoomPositionD, which is in
		// tenths, so 25 gives 2.5.
		Assert.Equal(new[] { "BatteryLevel", "DeciZoomPosition", "DeciZoomPositionD" }, names);
		Assert.Equal(2.5, status.DeciZoomPositionD);
	}

	[Fact]
	public void LoadReadsTheViewerSettingsFile()
	{
		// The test writes the real settings file. It first records whether the top folder existed
		// and any previous file bytes, so that finally can restore them.
		string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		string folder = Path.Combine(home, @"JVCCAM\JVCCAMControl");
		string file = Path.Combine(folder, "vcam.cam_view");
		bool existed = Directory.Exists(Path.Combine(home, "JVCCAM"));
		byte[] previous = File.Exists(file) ? File.ReadAllBytes(file) : null;
		try
		{
			File.Delete(file);
			// With the file deleted, load reports false rather than throwing.
			Assert.False(CameraViewManagerElements.load());
			CameraViewElements view = new CameraViewElements
			{
				setting = new CameraSettingElements { cameraName = "door", cameraURL = "localhost", cameraPort = 8080 },
				isEnableAudio = true,
				loginID = "admin",
				loginPassword = "secret",
				driverMode = CamDriverModeElements.MPEG2TS_HD,
				driverBroadcastType = CamDriverBroadcastTypeElements.PAL,
			};
			Directory.CreateDirectory(folder);
			using (FileStream stream = File.Create(file))
			{
				new XmlSerializer(typeof(CameraViewManagerElements)).Serialize(stream, new CameraViewManagerElements { views = new[] { view } });
			}
			Assert.True(CameraViewManagerElements.load());
			CameraViewElements loaded = CameraViewManagerElements.getInstance().views[0];
			Assert.Equal("door", loaded.setting.cameraName);
			Assert.Equal(8080, loaded.setting.cameraPort);
			Assert.True(loaded.isEnableAudio);
			Assert.Equal(CamDriverModeElements.MPEG2TS_HD, loaded.driverMode);
			Assert.Equal(CamDriverBroadcastTypeElements.PAL, loaded.driverBroadcastType);
			Assert.Equal("admin", loaded.loginID);
			Assert.Equal("secret", loaded.loginPassword);
			// The ID and password round-trip as plain text, but the stored form of the ID differs
			// from it.
			Assert.NotEqual("admin", loaded.cryptLoginID);
		}
		finally
		{
			// A previous file is put back. Otherwise the whole top folder is removed if the test
			// created it, and only the file is removed if the folder was already there.
			if (previous != null)
			{
				File.WriteAllBytes(file, previous);
			}
			else if (!existed)
			{
				Directory.Delete(Path.Combine(home, "JVCCAM"), true);
			}
			else
			{
				File.Delete(file);
			}
		}
	}

	[Fact]
	public void AnIdThatIsNotCipherTextReadsAsNull()
	{
		// Text that is not Base64, and Base64 of bytes that are not cipher text, both read back as
		// null instead of throwing.
		Assert.Null(new CameraViewElements { cryptLoginID = "not base64!" }.loginID);
		Assert.Null(new CameraViewElements { cryptLoginPassword = Convert.ToBase64String(new byte[5]) }.loginPassword);
	}
}
