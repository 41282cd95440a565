/// <summary>
/// Three classes, each wrapping a handle passed to matching AkSoundEnginePINVOKE calls together
/// with a flag that says whether this wrapper must release it. The parameterless constructor gets a
/// new handle from the PINVOKE "new" call and owns it. Dispose calls the matching "delete" only
/// while the handle is nonzero and owned, then zeroes it, so later Dispose calls and the finalizer
/// do nothing more. The static Get forwards to a PINVOKE call returning an int and needs no
/// instance.
/// </summary>
public class _ArrayPoolDefault : System.IDisposable
{
    /// <summary>
    /// System.IntPtr.Zero means no handle or an already released one; Dispose checks for it before
    /// doing anything.
    /// </summary>
    private System.IntPtr swigCPtr;
    /// <summary>
    /// The flag is cleared before the delete call, so the same handle is never deleted twice
    /// through this wrapper.
    /// </summary>
    protected bool swigCMemOwn;

    internal _ArrayPoolDefault(System.IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = cPtr;
    }

    internal static System.IntPtr getCPtr(_ArrayPoolDefault obj)
    {
        // A null wrapper maps to IntPtr.Zero, so callers can pass null straight through.
        return (obj == null) ? System.IntPtr.Zero : obj.swigCPtr;
    }

    internal virtual void setCPtr(System.IntPtr cPtr)
    {
        // Dispose runs first so an owned handle is released before it is overwritten.
        Dispose();
        swigCPtr = cPtr;
    }

    ~_ArrayPoolDefault()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        // The lock keeps two Dispose calls on one object from both reaching the delete call.
        lock (this)
        {
            if (swigCPtr != System.IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    AkSoundEnginePINVOKE.CSharp_delete__ArrayPoolDefault(swigCPtr);
                }
                swigCPtr = System.IntPtr.Zero;
            }
            // Runs even when the handle was already zero, so the finalizer is suppressed on any
            // Dispose call.
            System.GC.SuppressFinalize(this);
        }
    }

    public static int Get()
    {
        return AkSoundEnginePINVOKE.CSharp__ArrayPoolDefault_Get();
    }

    /// <summary>
    /// Objects built here own their handle; those built through the internal constructor own it
    /// only if cMemoryOwn is true.
    /// </summary>
    public _ArrayPoolDefault() : this(AkSoundEnginePINVOKE.CSharp_new__ArrayPoolDefault(), true)
    {
    }
}

/// <summary>
/// Same handle, ownership and Dispose rules as _ArrayPoolDefault, bound to the LEngineDefault
/// PINVOKE calls.
/// </summary>
public class _ArrayPoolLEngineDefault : System.IDisposable
{
    private System.IntPtr swigCPtr;
    protected bool swigCMemOwn;

    internal _ArrayPoolLEngineDefault(System.IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = cPtr;
    }

    internal static System.IntPtr getCPtr(_ArrayPoolLEngineDefault obj)
    {
        return (obj == null) ? System.IntPtr.Zero : obj.swigCPtr;
    }

    internal virtual void setCPtr(System.IntPtr cPtr)
    {
        Dispose();
        swigCPtr = cPtr;
    }

    ~_ArrayPoolLEngineDefault()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock (this)
        {
            if (swigCPtr != System.IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    AkSoundEnginePINVOKE.CSharp_delete__ArrayPoolLEngineDefault(swigCPtr);
                }
                swigCPtr = System.IntPtr.Zero;
            }
            System.GC.SuppressFinalize(this);
        }
    }

    public static int Get()
    {
        return AkSoundEnginePINVOKE.CSharp__ArrayPoolLEngineDefault_Get();
    }

    public _ArrayPoolLEngineDefault() : this(AkSoundEnginePINVOKE.CSharp_new__ArrayPoolLEngineDefault(), true)
    {
    }
}

/// <summary>
/// Same handle, ownership and Dispose rules as _ArrayPoolDefault, bound to the SpatialAudio PINVOKE
/// calls.
/// </summary>
public class _ArrayPoolSpatialAudio : System.IDisposable
{
    private System.IntPtr swigCPtr;
    protected bool swigCMemOwn;

    internal _ArrayPoolSpatialAudio(System.IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = cPtr;
    }

    internal static System.IntPtr getCPtr(_ArrayPoolSpatialAudio obj)
    {
        return (obj == null) ? System.IntPtr.Zero : obj.swigCPtr;
    }

    internal virtual void setCPtr(System.IntPtr cPtr)
    {
        Dispose();
        swigCPtr = cPtr;
    }

    ~_ArrayPoolSpatialAudio()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock (this)
        {
            if (swigCPtr != System.IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    AkSoundEnginePINVOKE.CSharp_delete__ArrayPoolSpatialAudio(swigCPtr);
                }
                swigCPtr = System.IntPtr.Zero;
            }
            System.GC.SuppressFinalize(this);
        }
    }

    public static int Get()
    {
        return AkSoundEnginePINVOKE.CSharp__ArrayPoolSpatialAudio_Get();
    }

    public _ArrayPoolSpatialAudio() : this(AkSoundEnginePINVOKE.CSharp_new__ArrayPoolSpatialAudio(), true)
    {
    }
}
