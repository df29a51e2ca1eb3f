/*
 * Implements a sample ring buffer over a native session record, along with small native-memory
 * helpers, vertex initializers and a language-to-file lookup. Every push method follows one path.
 * It asks GetFreeRoom for free room and drops the oldest samples through PopSamples if room is
 * short. It then splits the write at the buffer end, writes both pieces, and advances the back
 * index, stored count, running total and end timestamp. CopyFrontSamples copies from the front
 * without moving it, while PopSamples moves the front and copies only when given a destination.
 * Session fields are read by byte offset: 8 buffer base, 12 capacity in samples, 16 front index,
 * 20 back index, 24 stored count, 28 running total, 32 rate, 40 end timestamp, 48 a flag byte.
 */
using System;

internal partial class Module1
{
	#region Helper methods

	internal static unsafe uk* PassThroughUk(uk* target, NativeRecordE* source)
	{
		return target;
	}

	/// <summary>
	/// Releases the member at byte offset 12 first, then frees the block itself only when bit 0 of
	/// flags is set. Other flag bits are ignored, and the same pointer is returned either way.
	/// FinalizeT1 and FinalizeTl follow the same order.
	/// </summary>
	internal static unsafe void* FinalizeQk(qk.a* buffer, uint flags)
	{
		ReleaseQkBuffer(buffer);
		if ((flags & 1U) != 0U)
		{
			NativeMethods.Free(buffer);
		}
		return buffer;
	}

	internal static unsafe void* FinalizeT1(t1.a* buffer, uint flags)
	{
		ReleaseT1Buffer(buffer);
		if ((flags & 1U) != 0U)
		{
			NativeMethods.Free(buffer);
		}
		return buffer;
	}

	internal static unsafe void* FinalizeTl(tl.a* buffer, uint flags)
	{
		ReleaseTlBuffer(buffer);
		if ((flags & 1U) != 0U)
		{
			NativeMethods.Free(buffer);
		}
		return buffer;
	}

	/// <summary>
	/// Hands the member 12 bytes into the block to ReleaseOwned; the three Release methods differ only
	/// in the pointer type used for that member.
	/// </summary>
	internal static unsafe void ReleaseQkBuffer(qk.a* buffer)
	{
		ReleaseOwned((k6*)((nint)buffer + 12));
	}

	internal static unsafe void ReleaseT1Buffer(t1.a* buffer)
	{
		ReleaseOwned((v7*)((nint)buffer + 12));
	}

	internal static unsafe void ReleaseTlBuffer(tl.a* buffer)
	{
		ReleaseOwned((tt*)((nint)buffer + 12));
	}

	internal static unsafe char* ReadDefaultText(PixelRef* pixel)
	{
		on tag;
		// ReadStringAt does not use tag; the text pointer comes from ReadBufferPointer.
		return ReadStringAt(pixel, tag);
	}

	internal static unsafe jq* SelectFirst(jq* target, PixelRef* first, PixelRef* last)
	{
		return target;
	}

	internal static unsafe em CreateEmPair(float** first, float** last)
	{
		em tag;
		return tag;
	}

	internal static unsafe void ConfigureSamples(float* first, float* last, NativeRecordB* config, em tag)
	{
	}

	internal static unsafe void CopyFloatsWithConfig(float* destination, uint count, float* value, NativeRecordB* config, em tag, i7 category)
	{
		CopyFloats(destination, count, value);
	}

	internal static unsafe void* FinalizeWg(wg* item, uint flags)
	{
		ReleaseOwned(item);
		if ((flags & 1U) != 0U)
		{
			NativeMethods.Free(item);
		}
		return item;
	}

	/// <summary>
	/// Gets the item for the handle through GetItem. When it is not null, the item is finalized with
	/// flag 1, so its own block is also freed; a null item is left alone.
	/// </summary>
	internal static unsafe void ReleaseOpHandle(op* handle)
	{
		wg* item = (wg*)GetItem((adp*)handle);
		if (item != null)
		{
			FinalizeWg(item, 1U);
		}
	}

	internal static unsafe void DisposeOp(op* handle)
	{
		FreeHolder((adp*)handle);
	}

	internal static unsafe PixelRef* AdvancePointer(PixelRef* pixel, int offset)
	{
		Advance((eq*)pixel, offset);
		return pixel;
	}

	internal static unsafe char* ReadStringAt(PixelRef* pixel, on tag)
	{
		return ReadBufferPointer(pixel);
	}

	internal static unsafe void PublishAdo(ado* target, wg* item, adp* parent)
	{
		Link((li*)target, item, parent);
		SetParent((void*)item, (void*)parent);
	}

	/// <summary>
	/// Reads the 32-bit value stored 4 bytes into pixel and returns it as a char pointer; no text
	/// at that address is read here.
	/// </summary>
	internal static unsafe char* ReadBufferPointer(PixelRef* pixel)
	{
		return (char*)*(int*)((nint)pixel + 4);
	}

	internal static unsafe jq* SelectSecond(jq* target, float** source)
	{
		return target;
	}

	internal static unsafe float* ReadFloatPointer(float** source)
	{
		nm tag;
		return LoadFloatPointer(source, tag);
	}

	/// <summary>
	/// Writes *value into count consecutive floats starting at destination. value is not advanced,
	/// so every slot gets the same number, and a count of zero writes nothing.
	/// </summary>
	internal static unsafe void CopyFloats(float* destination, uint count, float* value, i7 category)
	{
		while (0U < count)
		{
			*destination = *value;
			count--;
			destination++;
		}
	}

	internal static unsafe float* LoadFloatPointer(float** source, nm tag)
	{
		// Takes the first 32 bits at source as an address.
		return (float*)*(int*)source;
	}

	#endregion

	/// <summary>
	/// Returns vector untouched; the InitializeVertex overloads pass a vertex's leading three
	/// floats through it.
	/// </summary>
	internal static unsafe Vector3Data* IdentityVector3Data(Vector3Data* vector)
	{
		return vector;
	}

	/// <summary>
	/// Writes x, y and z at byte offsets 0, 4 and 8, so the record must begin with three
	/// consecutive floats.
	/// </summary>
	internal static unsafe Vector3Data* SetVector3(Vector3Data* vector, float x, float y, float z)
	{
		*(float*)vector = x;
		*(float*)((nint)vector + 4) = y;
		*(float*)((nint)vector + 8) = z;
		return vector;
	}

	internal static unsafe SurfaceFormat* IdentitySurfaceFormat(SurfaceFormat* format)
	{
		return format;
	}

	/// <summary>
	/// Treats the vertex start as a Vector3Data, passes it to IdentityVector3Data and returns the
	/// vertex unchanged; every overload down to f2 does exactly this.
	/// </summary>
	internal static unsafe aa9* InitializeVertex(aa9* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe um* InitializeVertex(um* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe un* InitializeVertex(un* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe uo* InitializeVertex(uo* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe v6* InitializeVertex(v6* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe uq* InitializeVertex(uq* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe ur* InitializeVertex(ur* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe gc* InitializeVertex(gc* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	internal static unsafe f2* InitializeVertex(f2* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		return vertex;
	}

	/// <summary>
	/// Does the same as the overloads above, and also passes the address 12 bytes in, just past the
	/// three floats, to IdentitySurfaceFormat; every overload down to vf matches this one.
	/// </summary>
	internal static unsafe gl* InitializeVertex(gl* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe tb* InitializeVertex(tb* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe vl* InitializeVertex(vl* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe q8* InitializeVertex(q8* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe te* InitializeVertex(te* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe q9* InitializeVertex(q9* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe tg* InitializeVertex(tg* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe tf* InitializeVertex(tf* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	internal static unsafe vf* InitializeVertex(vf* vertex)
	{
		IdentityVector3Data((Vector3Data*)vertex);
		IdentitySurfaceFormat((SurfaceFormat*)((nint)vertex + 12));
		return vertex;
	}

	/// <summary>
	/// Zeroes the front index, back index, stored count and running total; capacity, buffer base,
	/// rate and timestamp keep their values.
	/// </summary>
	internal static unsafe void ResetCounters(NativeSession* session)
	{
		*(int*)((nint)session + 16) = 0;
		*(int*)((nint)session + 20) = 0;
		*(int*)((nint)session + 24) = 0;
		*(int*)((nint)session + 28) = 0;
	}

	/// <summary>
	/// Appends count samples at the back by passing a zero fill value and a byte length to
	/// FillBytes instead of copying caller data. Afterwards the back index advances modulo capacity.
	/// The stored count and running total grow by pushCount. The end timestamp becomes timestamp plus
	/// pushCount * 10,000,000 / rate, so 480 samples at rate 48000 add 100,000. That product is
	/// computed in long.
	/// </summary>
	internal static unsafe void PushSamples(NativeSession* session, int count, long timestamp)
	{
		int pushCount;
		int available = GetFreeRoom(session);
		pushCount = count;
		if (pushCount > available)
		{
			// When room is short, the oldest pushCount - available samples, at most all that are
			// stored, are dropped without copying; for example, available 100 and count 250 drops
			// 150. If GetFreeRoom still reports too little, the push is cut to what fits and the rest of the
			// input is discarded.
			PopSamples(session, null, Math.Min(pushCount - available, *(int*)((nint)session + 24)));
			available = GetFreeRoom(session);
			if (pushCount > available)
			{
				Assertions.LogLine("couldnot push back data. AudioDeque overflow!");
				pushCount = available;
			}
		}
		int wrapCount;
		int headCount;
		// Splits the write at the buffer end. For example, capacity 1000, back index 900 and
		// pushCount 250 give untilEnd 100, so headCount 100 fills indexes 900 to 999 and wrapCount
		// 150 starts at index 0. The new back index is then 1150 % 1000 = 150.
		int untilEnd = *(int*)((nint)session + 12) - *(int*)((nint)session + 20);
		if (untilEnd >= pushCount)
		{
			headCount = pushCount;
			wrapCount = 0;
		}
		else
		{
			headCount = untilEnd;
			wrapCount = pushCount - untilEnd;
		}
		if (headCount > 0)
		{
			// Slots are 4 bytes each, so the back index is scaled by 4 to reach its byte address,
			// and headCount * 4 is the byte length.
			FillBytes(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, 0, (uint)(headCount * 4));
		}
		if (wrapCount > 0)
		{
			FillBytes(*(int*)((nint)session + 8), 0, (uint)(wrapCount * 4));
		}
		*(int*)((nint)session + 20) = (*(int*)((nint)session + 20) + pushCount) % *(int*)((nint)session + 12);
		*(int*)((nint)session + 24) = *(int*)((nint)session + 24) + pushCount;
		*(int*)((nint)session + 28) = *(int*)((nint)session + 28) + pushCount;
		*(long*)((nint)session + 40) = timestamp + pushCount * TimeSpan.TicksPerSecond / *(long*)((nint)session + 32);
	}

	/// <summary>
	/// Removes count samples from the front, copying them out first only when destination is not
	/// null. It then advances the front index modulo capacity and lowers the stored count. count
	/// must not exceed the stored count.
	/// </summary>
	internal static unsafe void PopSamples(NativeSession* session, int* destination, int count)
	{
		if (destination != null)
		{
			CopyFrontSamples(session, destination, count);
		}
		*(int*)((nint)session + 16) = (*(int*)((nint)session + 16) + count) % *(int*)((nint)session + 12);
		*(int*)((nint)session + 24) = *(int*)((nint)session + 24) - count;
	}

	/// <summary>
	/// Copies count stored samples from the front into destination without moving the front index
	/// or changing the count. A request larger than the stored count logs a line, then
	/// Assert(false) throws ApplicationException before anything is copied.
	/// </summary>
	internal static unsafe void CopyFrontSamples(NativeSession* session, int* destination, int count)
	{
		if (count > *(int*)((nint)session + 24))
		{
			Assertions.LogLine("couldnot pop front data.");
			Assertions.Assert(false);
			return;
		}
		int headCount;
		int wrapCount;
		// Uses the same split as the push side, measured from the front index. The second piece
		// comes from the buffer start and lands headCount * 4 bytes into destination.
		int untilEnd = *(int*)((nint)session + 12) - *(int*)((nint)session + 16);
		if (untilEnd >= count)
		{
			headCount = count;
			wrapCount = 0;
		}
		else
		{
			headCount = untilEnd;
			wrapCount = count - untilEnd;
		}
		if (headCount > 0)
		{
			CopyFromSlots((void*)destination, (uint)(headCount * 4), *(int*)((nint)session + 8) + *(int*)((nint)session + 16) * 4, (uint)(headCount * 4));
		}
		if (wrapCount > 0)
		{
			CopyFromSlots((void*)((nint)destination + headCount * 4), (uint)(wrapCount * 4), *(int*)((nint)session + 8), (uint)(wrapCount * 4));
		}
	}

	/// <summary>
	/// Subtracts the time span of the stored samples from the end timestamp. For example, end
	/// 1,000,000 with 2,400 samples stored at rate 48000 gives 1,000,000 - 500,000 = 500,000, the
	/// time of the front sample.
	/// </summary>
	internal static unsafe long GetFrontTimestamp(NativeSession* session)
	{
		return *(long*)((nint)session + 40) - *(int*)((nint)session + 24) * TimeSpan.TicksPerSecond / *(long*)((nint)session + 32);
	}

	internal static unsafe long GetTimestamp(NativeSession* session)
	{
		return *(long*)((nint)session + 40);
	}

	/// <summary>
	/// Appends count caller samples with the same overflow handling, split and bookkeeping as
	/// PushSamples. sampleSize 3 sends the input to Write24BitSamples as bytes and starts the wrap
	/// piece headCount * 3 bytes in. Any other size treats the input as 2-byte values passed to
	/// Write16BitSamples with the offset-48 flag, starting the wrap piece headCount * 2 bytes in.
	/// </summary>
	internal static unsafe void PushShortSamples(NativeSession* session, short* samples, int count, int sampleSize, long timestamp)
	{
		// Assert(true) always passes.
		Assertions.Assert(true);
		int pushCount;
		int available = GetFreeRoom(session);
		pushCount = count;
		if (pushCount > available)
		{
			PopSamples(session, null, Math.Min(pushCount - available, *(int*)((nint)session + 24)));
			available = GetFreeRoom(session);
			if (pushCount > available)
			{
				Assertions.WriteOutput("couldnot push back data. AudioDeque overflow!");
				pushCount = available;
			}
		}
		int wrapCount;
		int headCount;
		int untilEnd = *(int*)((nint)session + 12) - *(int*)((nint)session + 20);
		if (untilEnd >= pushCount)
		{
			headCount = pushCount;
			wrapCount = 0;
		}
		else
		{
			headCount = untilEnd;
			wrapCount = pushCount - untilEnd;
		}
		if (headCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, (byte*)samples, headCount);
			}
			else
			{
				Write16BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, (void*)samples, headCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		if (wrapCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8), (byte*)((nint)samples + headCount * sampleSize), wrapCount);
			}
			else
			{
				Write16BitSamples(*(int*)((nint)session + 8), (void*)((nint)samples + headCount * 2), wrapCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		*(int*)((nint)session + 20) = (*(int*)((nint)session + 20) + pushCount) % *(int*)((nint)session + 12);
		*(int*)((nint)session + 24) = *(int*)((nint)session + 24) + pushCount;
		*(int*)((nint)session + 28) = *(int*)((nint)session + 28) + pushCount;
		*(long*)((nint)session + 40) = timestamp + pushCount * TimeSpan.TicksPerSecond / *(long*)((nint)session + 32);
	}

	/// <summary>
	/// This is the byte-input variant. sampleSize 3 behaves as in PushShortSamples; otherwise each
	/// sample is one byte passed to Write8BitSamples with the offset-48 flag, so the wrap piece starts
	/// headCount bytes in.
	/// </summary>
	internal static unsafe void PushByteSamples(NativeSession* session, byte* samples, int count, int sampleSize, long timestamp)
	{
		Assertions.Assert(true);
		int pushCount;
		int available = GetFreeRoom(session);
		pushCount = count;
		if (pushCount > available)
		{
			PopSamples(session, null, Math.Min(pushCount - available, *(int*)((nint)session + 24)));
			available = GetFreeRoom(session);
			if (pushCount > available)
			{
				Assertions.WriteOutput("couldnot push back data. AudioDeque overflow!");
				pushCount = available;
			}
		}
		int wrapCount;
		int headCount;
		int untilEnd = *(int*)((nint)session + 12) - *(int*)((nint)session + 20);
		if (untilEnd >= pushCount)
		{
			headCount = pushCount;
			wrapCount = 0;
		}
		else
		{
			headCount = untilEnd;
			wrapCount = pushCount - untilEnd;
		}
		if (headCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, samples, headCount);
			}
			else
			{
				Write8BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, (void*)samples, headCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		if (wrapCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8), samples + headCount * sampleSize, wrapCount);
			}
			else
			{
				Write8BitSamples(*(int*)((nint)session + 8), (void*)(samples + headCount), wrapCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		*(int*)((nint)session + 20) = (*(int*)((nint)session + 20) + pushCount) % *(int*)((nint)session + 12);
		*(int*)((nint)session + 24) = *(int*)((nint)session + 24) + pushCount;
		*(int*)((nint)session + 28) = *(int*)((nint)session + 28) + pushCount;
		*(long*)((nint)session + 40) = timestamp + pushCount * TimeSpan.TicksPerSecond / *(long*)((nint)session + 32);
	}

	/// <summary>
	/// This is the 32-bit input variant. For sizes other than 3, the samples go to Write32BitSamples
	/// with the offset-48 flag, and the wrap piece starts headCount * 4 bytes in.
	/// </summary>
	internal static unsafe void PushIntSamples(NativeSession* session, int* samples, int count, int sampleSize, long timestamp)
	{
		Assertions.Assert(true);
		int pushCount;
		int available = GetFreeRoom(session);
		pushCount = count;
		if (pushCount > available)
		{
			PopSamples(session, null, Math.Min(pushCount - available, *(int*)((nint)session + 24)));
			available = GetFreeRoom(session);
			if (pushCount > available)
			{
				Assertions.WriteOutput("couldnot push back data. AudioDeque overflow!");
				pushCount = available;
			}
		}
		int wrapCount;
		int headCount;
		int untilEnd = *(int*)((nint)session + 12) - *(int*)((nint)session + 20);
		if (untilEnd >= pushCount)
		{
			headCount = pushCount;
			wrapCount = 0;
		}
		else
		{
			headCount = untilEnd;
			wrapCount = pushCount - untilEnd;
		}
		if (headCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, (byte*)samples, headCount);
			}
			else
			{
				Write32BitSamples(*(int*)((nint)session + 8) + *(int*)((nint)session + 20) * 4, (void*)samples, headCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		if (wrapCount > 0)
		{
			if (sampleSize == 3)
			{
				Write24BitSamples(*(int*)((nint)session + 8), (byte*)((nint)samples + headCount * sampleSize), wrapCount);
			}
			else
			{
				Write32BitSamples(*(int*)((nint)session + 8), (void*)((nint)samples + headCount * 4), wrapCount, *(byte*)((nint)session + 48) != 0);
			}
		}
		*(int*)((nint)session + 20) = (*(int*)((nint)session + 20) + pushCount) % *(int*)((nint)session + 12);
		*(int*)((nint)session + 24) = *(int*)((nint)session + 24) + pushCount;
		*(int*)((nint)session + 28) = *(int*)((nint)session + 28) + pushCount;
		*(long*)((nint)session + 40) = timestamp + pushCount * TimeSpan.TicksPerSecond / *(long*)((nint)session + 32);
	}

	/// <summary>
	/// Maps a language to its message dictionary file name. The default label's position among the
	/// cases does not matter, so any value not listed gets MessageDictionaryEN.xaml.
	/// </summary>
	internal static string GetMessageDictionaryFile(WifiCam.Language language)
	{
		string result;
		switch (language)
		{
		case WifiCam.Language.Japanese:
			result = "MessageDictionaryJP.xaml";
			break;
		case WifiCam.Language.SimplifiedChinese:
			result = "MessageDictionaryCN.xaml";
			break;
		case WifiCam.Language.TraditionalChinese:
			result = "MessageDictionaryTW.xaml";
			break;
		case WifiCam.Language.Spanish:
			result = "MessageDictionaryES.xaml";
			break;
		case WifiCam.Language.French:
			result = "MessageDictionaryFR.xaml";
			break;
		case WifiCam.Language.German:
			result = "MessageDictionaryDE.xaml";
			break;
		default:
			result = "MessageDictionaryEN.xaml";
			break;
		case WifiCam.Language.Italian:
			result = "MessageDictionaryIT.xaml";
			break;
		case WifiCam.Language.Dutch:
			result = "MessageDictionaryNL.xaml";
			break;
		case WifiCam.Language.Swedish:
			result = "MessageDictionarySV.xaml";
			break;
		case WifiCam.Language.Russian:
			result = "MessageDictionaryRU.xaml";
			break;
		case WifiCam.Language.Polish:
			result = "MessageDictionaryPL.xaml";
			break;
		case WifiCam.Language.Portuguese:
			result = "MessageDictionaryPT.xaml";
			break;
		}

		return result;
	}
}
