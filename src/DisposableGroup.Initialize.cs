/*
 * Records the frame and texture sizes and starts the entry list with two texture surfaces built
 * from those same four sizes.
 */
using System.Collections.Generic;

public sealed partial class DisposableGroup {
	void Initialize(int width, int height, int textureWidth, int textureHeight) {
		this.width = width;
		this.height = height;
		this.textureWidth = textureWidth;
		this.textureHeight = textureHeight;
		this.entries = new List<TextureSurface>();
		this.entries.Add(new TextureSurface(width, height, textureWidth, textureHeight));
		this.entries.Add(new TextureSurface(width, height, textureWidth, textureHeight));
	}
}
