/*
 * Owns a list of TextureSurface entries together with a surface width and height and a texture
 * width and height. BindEntries passes the first two entries to VideoEngine. Both disposal paths
 * end in ReleaseEntries, which disposes every non-null entry and leaves entries null, so later
 * calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

public sealed partial class DisposableGroup : IDisposable {
	int index;

	List<TextureSurface> entries;

	int width;

	int height;

	int textureWidth;

	int textureHeight;

	int disabled;

	static int instanceCount;
	/// <summary>
	/// Disposes each non-null entry, then disposes the list itself if it is IDisposable. Setting
	/// entries to null makes a repeat call a no-op and makes BindEntries skip its work.
	/// </summary>
	void ReleaseEntries() {
		TextureSurface entry = null;
		if (entries != null) {
			List<TextureSurface>.Enumerator enumerator = entries.GetEnumerator();
			while (enumerator.MoveNext()) {
				entry = enumerator.Current;
				if (entry != null) {
					entry.Dispose();
					entry = null;
				}
			}
		}
		if (entries != null) {
			IDisposable disposableList = (entries as IDisposable);
			if (disposableList != null) {
				disposableList.Dispose();
			}
			entries = null;
		}
	}
	public DisposableGroup(int width, int height, int textureWidth, int textureHeight) {
		this.Initialize(width, height, textureWidth, textureHeight);
	}
	/// <summary>
	/// Inverse view of disabled: setting 0 stores 1 and any other value stores 0, and the getter
	/// returns 1 only while disabled is 0.
	/// </summary>
	int Enabled {
		get {
			return disabled == 0 ? 1 : 0;
		}
		set {
			disabled = value == 0 ? 1 : 0;
		}
	}
	/// <summary>
	/// Uses the surface size as the texture size too, so new DisposableGroup(640, 480) reports
	/// TextureWidth 640 and TextureHeight 480.
	/// </summary>
	public DisposableGroup(int width, int height) {
		this.Initialize(width, height, width, height);
	}
	void Cleanup() {
		this.ReleaseEntries();
	}
	public int Width {
		get {
			return width;
		}
	}
	public int Height {
		get {
			return height;
		}
	}
	public int TextureWidth {
		get {
			return textureWidth;
		}
	}
	public int TextureHeight {
		get {
			return textureHeight;
		}
	}
	void Destroy() {
		this.Cleanup();
	}
	/// <summary>
	/// Indexes 0 and 1 directly, so a non-null list needs at least two items or the indexer throws
	/// ArgumentOutOfRangeException; null items are skipped.
	/// </summary>
	public void BindEntries() {
		if (entries != null)
		{
			if (entries[0] != null)
			{
				VideoEngine.SetStateDefault(entries[0]);
			}
			if (entries[1] != null)
			{
				VideoEngine.SetStateDefault(entries[1]);
			}
		}
	}
	protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing)
		{
			this.Destroy();
		}
		else
		{
			this.Cleanup();
		}
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
