/// <summary>
/// Wraps a callback-info handle under the same ownership rules as the array-pool wrappers: the
/// parameterless constructor creates and owns it, and Dispose deletes it only when owned and then
/// zeroes it. Its single property, bOtherAudioPlaying, is read through a PINVOKE getter.
/// </summary>
public class AkAudioSourceChangeCallbackInfo : System.IDisposable
{
    private System.IntPtr swigCPtr;
    protected bool swigCMemOwn;

    internal AkAudioSourceChangeCallbackInfo(System.IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = cPtr;
    }

    internal static System.IntPtr getCPtr(AkAudioSourceChangeCallbackInfo obj)
    {
        return (obj == null) ? System.IntPtr.Zero : obj.swigCPtr;
    }

    internal virtual void setCPtr(System.IntPtr cPtr)
    {
        Dispose();
        swigCPtr = cPtr;
    }

    ~AkAudioSourceChangeCallbackInfo()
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
                    AkSoundEnginePINVOKE.CSharp_delete_AkAudioSourceChangeCallbackInfo(swigCPtr);
                }
                swigCPtr = System.IntPtr.Zero;
            }
            System.GC.SuppressFinalize(this);
        }
    }

    public bool bOtherAudioPlaying
    {
        // Read through the getter on every access and never cached, so it always reflects the
        // current value behind the handle.
        get { return AkSoundEnginePINVOKE.CSharp_AkAudioSourceChangeCallbackInfo_bOtherAudioPlaying_get(swigCPtr); }
    }

    public AkAudioSourceChangeCallbackInfo() : this(AkSoundEnginePINVOKE.CSharp_new_AkAudioSourceChangeCallbackInfo(), true)
    {
    }
}
