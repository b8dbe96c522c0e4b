/*
 * Starts three checks in the Android activity; their answers arrive later through the matching
 * OnReceive methods. Each request stores its callback in a field, which the reply method invokes.
 * Only one callback per check is held, so a new request replaces the last one. A null callback
 * leaves the previous one in place. In the editor no native call is made, so a stored callback
 * fires only if a reply method is called some other way.
 */
using UnityEngine;
using System;

public class OtherNativeHelper : MonoBehaviour
{

    public void EnsureNoCheatApp(Action<bool,string> callback)
    {
        if (!RennoTro.UTIL.IsEditor())
        {
            NativeHelperContainer.GetAndroidActivity().Call("EnsureNoCheatApp");
        }

        // A null callback leaves any earlier callback stored, and that earlier callback still
        // receives the reply.
        if (callback != null)
        {
            _ensureNoCheatAppCallback = callback;
        }
    }

    public void EnsureAppIsNotDebuggerConnected(Action<bool> callback)
    {
        if (!RennoTro.UTIL.IsEditor())
        {
            NativeHelperContainer.GetAndroidActivity().Call("EnsureAppIsNotDebuggerConnected");
        }


        if (callback != null)
        {
            _ensureAppIsNotDebuggerConnectedCallback = callback;
        }
    }

    public void EnsureGoogleAppSignature(Action<string> callback)
    {
        if (!RennoTro.UTIL.IsEditor())
        {
            NativeHelperContainer.GetAndroidActivity().Call("EnsureSignature");
        }


        if (callback != null)
        {
            _ensureGoogleAppSignatureCallback = callback;
        }
    }


    /* ---------------------------------------------------- *
     *  callbacks
     * ---------------------------------------------------- */
    public void OnReceivedEnsureNoCheatAppResult(string result)
    {
        bool check = true;

        // Only the exact string "no" passes; any other value, including null, fails, and the raw
        // result is forwarded with the flag.
        if (result != "no")
        {
            check = false;
        }

        if (_ensureNoCheatAppCallback != null)
        {
            _ensureNoCheatAppCallback(check,result);
        }
    }

    public void OnReceiveEnsureAppIsNotDebuggerConnected(string result)
    {
        bool check = true;
        // This check works the other way round: only the exact string "false" fails, and anything
        // else passes.
        if (result == "false")
        {
            check = false;
        }

        if (_ensureAppIsNotDebuggerConnectedCallback != null)
        {
            _ensureAppIsNotDebuggerConnectedCallback(check);
        }
    }

    public void OnReceiveEnsureGoogleAppSignature(string result)
    {
        // The raw signature string is forwarded unchanged; no comparison happens here.
        if (_ensureGoogleAppSignatureCallback != null)
        {
            _ensureGoogleAppSignatureCallback(result);
        }
    }


    /* ---------------------------------------------------- *
     *  Properties
     * ---------------------------------------------------- */
    private Action<bool,string> _ensureNoCheatAppCallback;
    private Action<bool> _ensureAppIsNotDebuggerConnectedCallback;
    private Action<string> _ensureGoogleAppSignatureCallback;
}
