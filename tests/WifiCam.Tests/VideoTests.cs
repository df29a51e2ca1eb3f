using System;
using Xunit;

public unsafe class VideoTests
{
	static VideoTests()
	{
		VideoEngine.Initialize(new IntPtr(1), 640, 480);
	}

	static byte[] Read(void* pixels, int count)
	{
		byte[] bytes = new byte[count];
		System.Runtime.InteropServices.Marshal.Copy((IntPtr)pixels, bytes, 0, count);
		return bytes;
	}

	[Fact]
	public void InitializeMakesTheEngineReady()
	{
		// Initializing again on an engine that is already initialized must leave it ready.
		VideoEngine.Initialize(new IntPtr(1), 640, 480);
		Assert.True(VideoEngine.IsReady());
		Assert.Equal(ToggleState2.On, VideoEngine.GetState());
		Assert.Equal(512u, VideoEngine.GetFlags());
		Assert.NotEqual(IntPtr.Zero, VideoEngine.GetDeviceHandle());
		Assert.NotEqual(IntPtr.Zero, VideoEngine.GetContextHandle());
	}

	[Fact]
	public void FrameReaderReportsTheDeviceCaps()
	{
		Assert.False(NativeFrameReader.IsUsable());
		Assert.Equal(2f, NativeFrameReader.GetPrimaryRate());
		Assert.Equal(2f, NativeFrameReader.GetSecondaryRate());
	}

	[Fact]
	public void CreateSurfaceFollowsTheLayout()
	{
		using (ImageBuffer surface = VideoEngine.CreateSurface(3, new SurfaceFormat { Value = 4 }, 64, 48))
		{
			Assert.Equal(64, surface.GetStride());
			Assert.Equal(48, surface.GetHeight());
			// A 64×48 surface of this layout reports stride 64, height 48 and 46 blocks. The
			// surface format value 4 sits in bits 8 and up of the format code, and the pixels
			// start zeroed.
			Assert.Equal(46, surface.GetBlockCount());
			Assert.Equal(2u + (4u << 8), surface.GetFormatCode());
			Assert.Equal((PixelFormat)6, surface.GetPixelFormat());
			Assert.All(Read(surface.GetDataPointer(), 64 * 48), value => Assert.Equal(0, value));
		}
	}

	[Fact]
	public void SetStateBindsTheUnitAndGroupEntriesBindWithFlagsZero()
	{
		uint flags;
		using (TextureSurface texture = new TextureSurface(8, 8))
		using (DisposableGroup group = new DisposableGroup(8, 8, 16, 16))
		{
			// SetState binds the texture with flags 7, while BindEntries binds a different texture
			// of its own with flags 0.
			VideoEngine.SetState(texture, 7);
			Assert.True(Direct3D9.GetTexture(VideoEngine.GetDevicePointer(), out flags) == texture.GetSurface());
			Assert.Equal(7u, flags);
			group.BindEntries();
			NativeHandle* bound = Direct3D9.GetTexture(VideoEngine.GetDevicePointer(), out flags);
			Assert.True(bound != null && bound != texture.GetSurface());
			Assert.Equal(0u, flags);
		}
	}

	[Fact]
	public void YuvConverterHoldsShaderRowsAndSurface()
	{
		YuvConverter converter = YuvConverter.GetInstance();
		// The decoder handle is a NUL-terminated byte string holding shader text.
		Assert.Contains("ps.1.4", new string((sbyte*)converter.Decoder.GetHandle()));
		Assert.Equal(4, converter.PrimaryMatrices.Count);
		Assert.Equal(4, converter.SecondaryMatrices.Count);
		Assert.Equal(0.5f, converter.SecondaryMatrices[0].X);
		Assert.Equal(1920, converter.Surface.GetStride());
		Assert.Equal(1080, converter.Surface.GetHeight());
	}

	[Fact]
	public void FramesWritePlanesInTheirOrder()
	{
		// For a 4×2 frame, the first 8 bytes are luma and the next 4 are chroma. Planar frames put
		// 8, 9 in V and 10, 11 in U, and the swapped write reverses that. The bi-planar frame
		// keeps all 4 chroma bytes together.
		sbyte[] data = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		using (PlanarFrame planar = new PlanarFrame(4, 2))
		using (BiPlanarFrame biPlanar = new BiPlanarFrame(4, 2))
		{
			fixed (sbyte* source = data)
			{
				planar.WritePlanes(source, 4, 2, 2);
				Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }, Read(planar.LumaPlane.GetBufferPointer(), 8));
				Assert.Equal(new byte[] { 8, 9 }, Read(planar.ChromaVPlane.GetBufferPointer(), 2));
				Assert.Equal(new byte[] { 10, 11 }, Read(planar.ChromaUPlane.GetBufferPointer(), 2));
				planar.WritePlanesSwapped(source, 4, 2, 2);
				Assert.Equal(new byte[] { 8, 9 }, Read(planar.ChromaUPlane.GetBufferPointer(), 2));
				Assert.Equal(new byte[] { 10, 11 }, Read(planar.ChromaVPlane.GetBufferPointer(), 2));
				biPlanar.WritePlanes(source, 4, 4, 2);
				Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }, Read(biPlanar.LumaPlane.GetBufferPointer(), 8));
				Assert.Equal(new byte[] { 8, 9, 10, 11 }, Read(biPlanar.ChromaPlane.GetBufferPointer(), 4));
			}
		}
	}

	[Fact]
	public void TransferFrameCopiesRowsFlippedWhenAsked()
	{
		byte[] rows = { 1, 1, 2, 2, 3, 3 };
		using (CopyableResource copy = new CopyableResource(2, 3, ParameterKind.Parameter8))
		using (PlanarTransfer planar = new PlanarTransfer(2, 2))
		{
			fixed (byte* source = rows)
			{
				// Off copies the 2-byte rows in order, while WriteFrame flips them, so rows 1, 2,
				// 3 come out as 3, 2, 1. PlanarTransfer.WriteFrame does not flip.
				copy.TransferFrame(source, 6, ToggleState2.Off);
				Assert.Equal(rows, Read(Direct3D9.GetPixels(copy.GetSurface()), 6));
				copy.WriteFrame(source, 6);
				Assert.Equal(new byte[] { 3, 3, 2, 2, 1, 1 }, Read(Direct3D9.GetPixels(copy.GetSurface()), 6));
				planar.WriteFrame(source, 6);
				Assert.Equal(rows, Read(Direct3D9.GetPixels(planar.GetSurface()), 6));
			}
		}
	}

	[Fact]
	public void StartAndStopCountUsersAndDisposeAtZero()
	{
		// Start and Stop are counted: the surface survives the first Stop and is freed only when
		// the count returns to zero.
		CopyableResource copy = new CopyableResource(2, 2, ParameterKind.Parameter0);
		copy.Start();
		copy.Start();
		copy.Stop();
		Assert.True(copy.GetSurface() != null);
		copy.Stop();
		Assert.True(copy.GetSurface() == null);
	}

	[Fact]
	public void TransformCopiesPixelsIntoACopyableResource()
	{
		// A 2×1 texture holds 8 bytes. Transform with null creates a new CopyableResource holding
		// the texture pixels. Given an existing resource, Transform writes into it and returns
		// that same object.
		using (TextureSurface texture = new TextureSurface(2, 1))
		using (PinnedResource pinned = new PinnedResource(2, 1, ParameterKind.Parameter0))
		{
			byte* texturePixels = (byte*)texture.GetBufferPointer();
			byte* pinnedPixels = (byte*)Direct3D9.GetPixels(pinned.GetSurface());
			for (int index = 0; index < 8; index++)
			{
				texturePixels[index] = (byte)index;
				pinnedPixels[index] = (byte)(index + 10);
			}
			using (CopyableResource copy = texture.Transform(null, ParameterKind.Parameter0))
			{
				Assert.Equal(Read(texturePixels, 8), Read(Direct3D9.GetPixels(copy.GetSurface()), 8));
				Assert.Same(copy, pinned.Transform(copy, ParameterKind.Parameter0));
				Assert.Equal(Read(pinnedPixels, 8), Read(Direct3D9.GetPixels(copy.GetSurface()), 8));
			}
		}
	}

	[Fact]
	public void SurfacePastVideoMemoryThrowsAndFreeingGivesItBack()
	{
		// Creating and freeing the large surface twice shows that freeing gives its memory back.
		// The next request is too large and throws.
		for (int pass = 0; pass < 2; pass++)
		{
			new CopyableResource(6000, 6000, ParameterKind.Parameter1).Dispose();
		}
		Assert.Throws<VideoMemoryException>(() => new TextureSurface(16384, 8192));
	}
}
