// Stand-in for Wwise's native entry points (AkSoundEnginePINVOKE), only those src calls: managed memory via Marshal, counted so a caller can see each handle freed once.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class AkSoundEnginePINVOKE
{
    const int NativeSize = 16;
    static readonly object s_Lock = new object();
    static readonly HashSet<IntPtr> s_Live = new HashSet<IntPtr>();
    static readonly Dictionary<IntPtr, int> s_TimesFreed = new Dictionary<IntPtr, int>();

    /// <summary>Stand-in only: whether the handle is allocated and not yet freed.</summary>
    public static bool IsAllocated(IntPtr handle) { lock (s_Lock) return s_Live.Contains(handle); }
    /// <summary>Stand-in only: delete calls on this handle since it was allocated.</summary>
    public static int TimesFreed(IntPtr handle)
    {
        lock (s_Lock)
        {
            int n;
            return s_TimesFreed.TryGetValue(handle, out n) ? n : 0;
        }
    }

    static IntPtr New()
    {
        IntPtr p = Marshal.AllocHGlobal(NativeSize);
        for (int i = 0; i < NativeSize; i++) Marshal.WriteByte(p, i, 0);
        lock (s_Lock)
        {
            s_Live.Add(p);
            s_TimesFreed[p] = 0;   // an address reused after a free is a new handle
        }
        return p;
    }

    static void Delete(IntPtr p)
    {
        lock (s_Lock)
        {
            int n;
            s_TimesFreed.TryGetValue(p, out n);
            s_TimesFreed[p] = n + 1;
            if (!s_Live.Remove(p)) return;   // not allocated here or already freed: never free twice
        }
        Marshal.FreeHGlobal(p);
    }

    // The pool queries answer fixed, distinct pool ids.
    public static IntPtr CSharp_new__ArrayPoolDefault() { return New(); }
    public static void CSharp_delete__ArrayPoolDefault(IntPtr jarg1) { Delete(jarg1); }
    public static int CSharp__ArrayPoolDefault_Get() { return 1; }

    public static IntPtr CSharp_new__ArrayPoolLEngineDefault() { return New(); }
    public static void CSharp_delete__ArrayPoolLEngineDefault(IntPtr jarg1) { Delete(jarg1); }
    public static int CSharp__ArrayPoolLEngineDefault_Get() { return 2; }

    public static IntPtr CSharp_new__ArrayPoolSpatialAudio() { return New(); }
    public static void CSharp_delete__ArrayPoolSpatialAudio(IntPtr jarg1) { Delete(jarg1); }
    public static int CSharp__ArrayPoolSpatialAudio_Get() { return 3; }

    public static IntPtr CSharp_new_AkAudioSourceChangeCallbackInfo() { return New(); }
    public static void CSharp_delete_AkAudioSourceChangeCallbackInfo(IntPtr jarg1) { Delete(jarg1); }

    /// <summary>Reads the flag from the native memory (zeroed when allocated); false for a null or freed handle.</summary>
    public static bool CSharp_AkAudioSourceChangeCallbackInfo_bOtherAudioPlaying_get(IntPtr jarg1)
    {
        lock (s_Lock)
        {
            if (!s_Live.Contains(jarg1)) return false;
            return Marshal.ReadByte(jarg1) != 0;
        }
    }
}
