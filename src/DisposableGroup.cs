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
	void ReleaseEntries() {
		TextureSurface entry = null;
		if (entries != null) {
			List<TextureSurface>.Enumerator enumerator = entries.GetEnumerator();
			while (enumerator.MoveNext()) {
				entry = enumerator.Current;
				if (entry != null) {
					IDisposable disposable = (entry as IDisposable);
					if (disposable != null) {
						disposable.Dispose();
					}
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
		return;
	}
	public DisposableGroup(int width, int height, int textureWidth, int textureHeight) {
		this.Initialize(width, height, textureWidth, textureHeight);
		return;
	}
	int Enabled {
		get {
			int result = (disabled == 0 ? 1 : 0);
			return result;
		}
		set {
			int result = (value == 0 ? 1 : 0);
			disabled = result;
			return;
		}
	}
	public DisposableGroup(int width, int height) {
		this.Initialize(width, height, width, height);
		return;
	}
	void Cleanup() {
		this.ReleaseEntries();
		return;
	}
	public int Width {
		get {
			int result = width;
			return result;
		}
	}
	public int Height {
		get {
			int result = height;
			return result;
		}
	}
	public int TextureWidth {
		get {
			int result = textureWidth;
			return result;
		}
	}
	public int TextureHeight {
		get {
			int result = textureHeight;
			return result;
		}
	}
	void Destroy() {
		this.Cleanup();
		return;
	}
	public void BindEntries() {
		if ((entries != null ? true : false))
		{
			if ((entries[0] != null ? true : false))
			{
				VideoEngine.SetStateDefault(entries[0]);
			}
			if ((entries[1] != null ? true : false))
			{
				VideoEngine.SetStateDefault(entries[1]);
			}
		}
		return;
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
		return;
	}
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
		return;
	}
}
