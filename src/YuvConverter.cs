/*
 * Builds one shared set of YUV-to-RGB resources: a pixel shader source wrapped in a TextHandle,
 * two lists of four ColorVector constants that differ in their chroma weights, and a 1920 by 1080
 * surface from VideoEngine. GetInstance creates the object on the first call and returns that same
 * object afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class YuvConverter {
	public TextHandle Decoder;

	/// <summary>
	/// Two alternative coefficient sets of four vectors each, with the same layout.
	/// </summary>
	public List<ColorVector> PrimaryMatrices;

	public List<ColorVector> SecondaryMatrices;

	public ImageBuffer Surface;

	static YuvConverter instance;
	void Initialize() {
		float chromaScale;
		float lumaScale;
		float lumaOffset;
		// The shader samples y, u and v from three texture stages and subtracts the c3 offsets
		// from them. It takes dot products with c0, c1 and c2 for red, green and blue, each
		// doubled by dp3_x2, and sets alpha to 1 from c4.
		string shader = "   ps.1.4                                              \n                                                                                \n                            def c4, 0.0f, 0.0f, 0.0f, 1.0f                      \n                                                                                \n                            texld   r0, t0  ; y                                 \n                            texld   r1, t1  ; u                                 \n                            texld   r2, t2  ; v                                 \n                                                                                \n                            ; combine to pixel                                  \n                            sub r3.r, r0.r, c3.r        ; (y- 16)->r            \n                            sub r3.g, r1.r, c3.g        ; (u-127)->g            \n                            sub r3.b, r2.r, c3.b        ; (v-127)->b            \n                                                                                \n                            ; yuv -> rgb                                        \n                            dp3_x2  r0.r, c0, r3                                \n                            dp3_x2  r0.g, c1, r3                                \n                            dp3_x2  r0.b, c2, r3                                \n                                                                                \n                            mov r0.a, c4.a                                      \n                            ";
		this.Decoder = new TextHandle(shader);
		// With both scales at 1 and the offset at 0, every product below keeps its base
		// coefficient unchanged.
		lumaScale = 1;
		chromaScale = 1;
		lumaOffset = 0;
		// The first three vectors hold a luma weight in x and chroma weights in y and z, all at
		// half size, so a doubling dot product like dp3_x2 gives 0.5 * 2 = 1 for luma and 0.701 *
		// 2 = 1.402. The fourth vector holds lumaOffset, 0.5 and 0.5.
		this.PrimaryMatrices = new List<ColorVector>();
		this.PrimaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), 0, (float)(0.7009999752044678 * chromaScale), 0));
		this.PrimaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), (float)(-0.1720000058412552 * chromaScale), (float)(-0.3569999933242798 * chromaScale), 0));
		this.PrimaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), (float)(0.8859999775886536 * chromaScale), 0, 0));
		this.PrimaryMatrices.Add(new ColorVector(lumaOffset, 0.5f, 0.5f, 0));
		// Same layout with different chroma weights, for example 0.7875 * 2 = 1.575 in place of
		// 1.402.
		this.SecondaryMatrices = new List<ColorVector>();
		this.SecondaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), 0, (float)(0.7875000238418579 * chromaScale), 0));
		this.SecondaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), (float)(-0.09350000321865082 * chromaScale), (float)(-0.2338999956846237 * chromaScale), 0));
		this.SecondaryMatrices.Add(new ColorVector((float)(0.5 * lumaScale), (float)(0.9254000186920166 * chromaScale), 0, 0));
		this.SecondaryMatrices.Add(new ColorVector(lumaOffset, 0.5f, 0.5f, 0));
		this.Surface = VideoEngine.CreateSurface(3, 1920, 1080, true);
	}
	public YuvConverter() {
		this.Initialize();
	}
	/// <summary>
	/// The first call builds the converter, which creates the surface; later calls return that same
	/// object without rebuilding it.
	/// </summary>
	public static YuvConverter GetInstance() {
		if (YuvConverter.instance == null)
		{
			YuvConverter.instance = new YuvConverter();
		}
		return YuvConverter.instance;
	}
}
