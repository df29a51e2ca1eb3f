/*
 * Runs the library from the command line and prints what it gets back. It reads an optional
 * rotation angle and sample count, starts the video engine at 640 by 480, and prints the first row
 * of the first YUV matrix. It then prints a rotation about z, the ring-buffer counters after three
 * sample pushes, and whether the settings file loaded.
 */
using System;
using WifiCam.VirtualCam;

// Uses the library as the viewer does: usage Example.exe [degrees] [samples]
internal static class Program
{
	private static unsafe void Main(string[] args)
	{
		// With no arguments the run uses 90 degrees and 480 samples per push.
		float degrees = args.Length > 0 ? float.Parse(args[0]) : 90f;
		int samples = args.Length > 1 ? int.Parse(args[1]) : 480;

		VideoEngine.Initialize(new IntPtr(1), 640, 480);
		Console.WriteLine("video engine: " + VideoEngine.GetState());

		NativeVector4* row = YuvConverter.GetInstance().PrimaryMatrices[0].Pointer;
		Console.WriteLine($"YUV matrix row 0: {row->X} {row->Y} {row->Z} {row->W}");

		using (Matrix4 rotation = new Matrix4())
		{
			rotation.RotateDegrees(degrees, 0, 0, 1);
			Console.WriteLine($"rotation by {degrees} degrees about z:\n{rotation}");
		}

		using (NativeDevice device = new NativeDevice(1000, 48000))
		{
			for (int push = 0; push < 3; push++)
			{
				// The three pushes carry timestamps 0, 100000 and 200000.
				device.PushSamples(samples, push * 100000L);
			}
			Console.WriteLine($"ring buffer after 3 pushes of {samples}: front {device.ReadFront()}, back {device.ReadBack()}, stored {device.ReadStoredCount()}, total {device.ReadTotal()}");
		}

		Console.WriteLine("settings file loaded: " + CameraViewManagerElements.load());
	}
}
