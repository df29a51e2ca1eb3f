/*
 * Lets tests read private pointer fields of production objects, such as the native sound buffer
 * and the ring buffer session, and return them as raw pointers.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

// Reads a private pointer field with an emitted ldfld: Mono's FieldInfo.GetValue mis-boxes pointers.
internal static class NativeFields
{
	public static unsafe void* Read(object owner, string name)
	{
		// Only the object's own type and its direct base are searched for the field.
		FieldInfo field = owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) ?? owner.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		// The dynamic method is owned by the declaring type and skips visibility checks, so ldfld
		// may read a private field. The pointer travels out as an IntPtr.
		DynamicMethod read = new DynamicMethod(name, typeof(IntPtr), new[] { typeof(object) }, field.DeclaringType, true);
		ILGenerator il = read.GetILGenerator();
		il.Emit(OpCodes.Ldarg_0);
		il.Emit(OpCodes.Castclass, field.DeclaringType);
		il.Emit(OpCodes.Ldfld, field);
		il.Emit(OpCodes.Ret);
		return ((Func<object, IntPtr>)read.CreateDelegate(typeof(Func<object, IntPtr>)))(owner).ToPointer();
	}
}
