/*
 * Declares shared enums and interfaces, plus a ProcessingContext struct that groups a processing
 * unit with eight named native resources, a resource list, buffers and state fields.
 */
using System;
using System.Collections.Generic;

public enum SeverityLevel : int
{
    /// <summary>
    /// Higher numbers mean greater severity, from Debug 0 to Critical 5.
    /// </summary>
    Critical = 5,
    Error = 4,
    Warning = 3,
    Notice = 2,
    Info = 1,
    Debug = 0,
}

public interface IValueProvider
{
    object GetValue();
}

public enum ToggleState2 : int
{
    On = 1,
    Off = 0,
}

public enum FlagState : int
{
    On = 1,
    Off = 0,
}

public interface IHandleProvider
{
    unsafe NativeImage* GetHandle();
}

public enum ParameterKind : int
{
    /// <summary>
    /// Values run from 0 to 11, and each matches the number in its name.
    /// </summary>
    Parameter11 = 11,
    Parameter10 = 10,
    Parameter9 = 9,
    Parameter8 = 8,
    Parameter7 = 7,
    Parameter6 = 6,
    Parameter5 = 5,
    Parameter4 = 4,
    Parameter3 = 3,
    Parameter2 = 2,
    Parameter1 = 1,
    Parameter0 = 0,
}

public struct ProcessingContext
{
    /// <summary>
    /// As a struct, ProcessingContext is copied on assignment, but the copies share the same List
    /// instances.
    /// </summary>
    public IProcessingUnit source;
    public bool isOpen;
    public NativeResource firstNode;
    public NativeResource secondNode;
    public NativeResource thirdNode;
    public NativeResource fourthNode;
    public NativeResource fifthNode;
    public NativeResource sixthNode;
    public NativeResource seventhNode;
    public NativeResource eighthNode;
    public List<NativeResource> nodeList;
    public ImageBuffer profile;
    public Matrix4 frameBuffer;
    public Matrix4 audioBuffer;
    public Matrix4 overlayBuffer;
    public FlagState mode;
    public Phase option;
    public Flag settings;
    public HandleBase options;
    public List<ColorVector> messages;
    public ExternalHandle status;
    public List<ColorVector> events;
    public NativeBufferOwner handler;

    public enum Phase : int
    {
        /// <summary>
        /// Members are listed out of numeric order; each has an explicit value, so casts and
        /// comparisons follow the numbers, not the listing.
        /// </summary>
        Stage3 = 3,
        Stage2 = 2,
        Stage1 = 1,
        Stage6 = 6,
        Stage5 = 5,
        Stage4 = 4,
        Idle = 0,
    }

    public enum Flag : int
    {
        Set = 1,
        Clear = 0,
    }
}

public interface IProcessingUnit
{
    unsafe NativeHandle* GetSurface();
    IntPtr GetSize();
    CopyableResource Transform(CopyableResource resource, ParameterKind kind);
}
