/*
 * Shows status messages in one reusable WPF window that any thread can request, guards code with a
 * Monitor lock on a Type object, and turns negative result codes into exceptions. ShowMessage only
 * queues work onto a dispatcher that CaptureDispatcher must have stored earlier from the UI
 * thread, and OnAlert then opens the window or updates the one already open. ErrorThrower also
 * copies managed strings into native string objects through a temporary unmanaged buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;

/// <summary>
/// 시스템 메시지를 전달할 때 사용하는 윈도우 
/// </summary>
class MessageWindow : System.Windows.Window
{
	TextBlock maintext;

	public MessageWindow(string value, string title)
	{
		ResizeMode = ResizeMode.NoResize;
		SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
		Foreground = new SolidColorBrush(Colors.Black); 
		Background = new SolidColorBrush(Colors.FloralWhite);
		ShowInTaskbar = false;
		WindowStartupLocation = WindowStartupLocation.CenterScreen;
		MinWidth = 360;

		Title = title;

		StackPanel panel = new StackPanel(); panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; panel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
		this.AddChild(panel);

		maintext = new TextBlock();
		maintext.Margin = new Thickness(50.0, 50.0, 50.0, 10.0);
		maintext.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; maintext.VerticalAlignment = System.Windows.VerticalAlignment.Center;
		maintext.TextAlignment = System.Windows.TextAlignment.Center;
		// NoWrap together with SizeToContent means a long message widens the window rather than
		// wrapping; MinWidth only sets the lower bound of 360.
		maintext.TextWrapping = System.Windows.TextWrapping.NoWrap;
		maintext.FontSize = 14.667;
		maintext.Text = value;
		panel.Children.Add(maintext);

		Button b = new Button();
		b.Width = 120; b.Height = 40;
		b.Content = "OK";
		b.Margin = new Thickness(20.0, 40.0, 20.0, 20.0);
		b.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; b.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
		b.Padding = new Thickness(10.0, 0.0, 10.0, 0.0);
		b.FontSize = 13.333;
		b.IsDefault = true;

		b.Click += Close_OnClick;
		// Clearing the static reference on any close, including from the title bar, makes the next
		// message open a new window instead of updating a closed one.
		Closed += (sender, e) => s_dlgAlert = null;
		panel.Children.Add(b);
	}
	/// <summary>
	/// 닫힘버튼을 클릭했을 때 동작한다.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void Close_OnClick(object sender, System.Windows.RoutedEventArgs e)
	{
		Close();
		s_dlgAlert = null;
	}

	static MessageWindow s_dlgAlert = null;

	// ***********************************************************************
	// 다른 쓰레드에서도 쓸 수 있도록 BeginInvoke를 이용하여 호출부를 만든다.
	// ***********************************************************************
	/// <summary>
	/// 화면 스레드에서 호출해야 하지만 어떤 스레드에서도 호출할 수 있다.
	/// 단 호출하기 전에 CaptureDispatcher 함수를 호출해 주어야 한다.
	/// </summary>
	/// <param name="value"></param>
	public static void ShowMessage(string value, string title)
	{
		// Both strings travel as one two-element array because the dispatcher callback takes a
		// single object; OnAlert ignores any other shape.
		string[] strs = new string[2];
		strs[0] = value;
		strs[1] = title;
		// 주의 : 동기 호출 버전인 Invoke 를 절대 쓰지 말아야 한다.
		if (s_UIDispatcher == null) return;
		// Queued at Send priority without waiting, so a worker thread never blocks on the UI
		// thread; with no captured dispatcher the message was already dropped above.
		s_UIDispatcher.BeginInvoke(DispatcherPriority.Send, new DispatcherOperationCallback(OnAlert), strs);
	}
	/// <summary>
	/// 실제 화면에 경고창을 표시한다. 
	/// </summary>
	/// <param name="o"></param>
	/// <returns></returns>
	static object OnAlert(object o)
	{
		if (o == null) return null;
		string[] strs = o as string[];
		if(strs == null || strs.Length != 2) return null;

		// A message arriving while the window is open overwrites its text and title, so only the
		// latest one stays visible.
		if (s_dlgAlert == null)
		{
			s_dlgAlert = new MessageWindow(strs[0], strs[1]);
			s_dlgAlert.Show();
		}
		else
		{
			s_dlgAlert.maintext.Text = strs[0];
			s_dlgAlert.Title = strs[1];
		}

		return null;
	}
	// 화면에 만들 수 있는 스레드 대리자를 설정한다.
	/// <summary>
	/// 화면 Dispatcher를 설정한다. 이 함수는 꼭 화면에 소속된 스레드에서만 호출되어야 한다.
	/// </summary>
	public static void CaptureDispatcher()
	{
		if (System.Threading.Thread.CurrentThread == null) return;
		// Non-STA threads leave the stored dispatcher unchanged; Dispatcher.CurrentDispatcher
		// returns the calling thread's dispatcher, creating one if needed.
		if (System.Threading.Thread.CurrentThread.ApartmentState != ApartmentState.STA) return;
		s_UIDispatcher = Dispatcher.CurrentDispatcher;
	}
	private static Dispatcher s_UIDispatcher = null;
}

internal struct EmptyStrings
{
	public static string EmptyValue = EmptyHolder.Value;
	public static string NullValue = null;

	public struct EmptyHolder
	{
		public static readonly string Value = "";
	}
}

internal class ScopedLock : IDisposable
{
	private object lockTarget;
	private bool locked;

	public ScopedLock(Type target)
	{
		// Locks on the Type object itself and waits without limit (-1), so constructing the guard
		// blocks until the monitor is free.
		lockTarget = target;
		locked = false;
		EnterWithTimeout(-1);
	}

	private void ReleaseLock()
	{
		Unlock();
	}

	public bool IsLocked()
	{
		return locked;
	}

	public string LockStatus()
	{
		if (IsLocked())
			return EmptyStrings.EmptyValue;
		return EmptyStrings.NullValue;
	}

	public void EnterWithTimeSpan(TimeSpan timeout)
	{
		// The flag turns repeated enters into no-ops, so the monitor is entered at most once per
		// guard, matching the single Exit in Unlock; the Try variants likewise return true when
		// the lock is already held.
		if (!locked)
		{
			if (!Monitor.TryEnter(lockTarget, timeout))
				throw new ApplicationException("lock timeout");
			locked = true;
		}
	}

	public void EnterWithoutTimeout()
	{
		if (!locked)
		{
			if (!Monitor.TryEnter(lockTarget, -1))
				throw new ApplicationException("lock timeout");
			locked = true;
		}
	}

	public void EnterWithTimeout(int milliseconds)
	{
		if (!locked)
		{
			if (!Monitor.TryEnter(lockTarget, milliseconds))
				throw new ApplicationException("lock timeout");
			locked = true;
		}
	}

	public bool TryEnterWithTimeSpan(TimeSpan timeout)
	{
		if (!locked)
		{
			if (!Monitor.TryEnter(lockTarget, timeout))
				return false;
			locked = true;
		}
		return true;
	}

	public bool TryEnterWithTimeout(int milliseconds)
	{
		if (!locked)
		{
			if (!Monitor.TryEnter(lockTarget, milliseconds))
				return false;
			locked = true;
		}
		return true;
	}

	public void Unlock()
	{
		if (locked)
		{
			// Unlock must run on the thread that entered, since Monitor.Exit throws
			// SynchronizationLockException otherwise; clearing the flag makes a second Unlock or
			// Dispose harmless.
			locked = false;
			Monitor.Exit(lockTarget);
		}
	}

	protected virtual void DisposeManaged(bool disposing)
	{
		if (disposing)
			ReleaseLock();
	}

	public void Dispose()
	{
		DisposeManaged(true);
		GC.SuppressFinalize(this);
	}
}

public class ErrorThrower
{
	public static void ThrowOnFailure(int hr, string message)
	{
		ThrowOnFailureWithInner(hr, message, null);
	}

	public static void ThrowOnFailureWithInner(int hr, string message, Exception inner)
	{
		if (hr < 0)
		{
			// Negative codes print as eight hex digits of their two's-complement form, so -1
			// appends HRESULT = 0xFFFFFFFF.
			message = message + "\nHRESULT = 0x" + hr.ToString("X");
			// Two specific codes map to OutOfMemoryException and VideoMemoryException; every other
			// negative code becomes AppFailureException.
			if (hr == unchecked((int)0x8007000E))
				throw new OutOfMemoryException(message, inner);
			if (hr == unchecked((int)0x8876017C))
				throw new VideoMemoryException(message, inner);
			throw new AppFailureException(message, inner);
		}
		// Non-negative codes reach this assertion, so callers check for failure first, as
		// NativeFrameReader.Initialize does.
		Assertions.Assert(false);
	}

	public static unsafe void SetNativeAnsiString(NativeAnsiString* target, string value)
	{
		// The temporary ANSI copy is freed right after the assign call, so AssignAnsiString must
		// copy the characters rather than keep the pointer.
		IntPtr buffer = Marshal.StringToHGlobalAnsi(value);
		NativeMethods.ClearAnsiString(target);
		NativeMethods.AssignAnsiString(target, (sbyte*)buffer.ToPointer());
		Marshal.FreeHGlobal(buffer);
	}

	public static unsafe void SetNativeUnicodeString(NativeUnicodeString* target, string value)
	{
		IntPtr buffer = Marshal.StringToHGlobalUni(value);
		NativeMethods.ClearUnicodeString(target);
		NativeMethods.AssignUnicodeString(target, (char*)buffer.ToPointer());
		Marshal.FreeHGlobal(buffer);
	}
}
