// Stand-in for the phone-binding part of the channel's account service: a binding code sent by text
// message to a number (here the message is written to the log, as it would reach the phone) and the
// check of a code typed against the last one sent to that number. Results are the SDK's: 1 done,
// 0 a code that is not the one sent.
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public static class PhoneBinding
{
    private static readonly Dictionary<string, string> sentCodes = new Dictionary<string, string>();

    /// <summary>
    /// Sends a new six-digit code to the number.
    /// </summary>
    public static int Send(string phone)
    {
        string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
        sentCodes[phone] = code;
        Debug.Log("Text message to " + phone + ": your binding code is " + code);
        return 1;
    }

    /// <summary>
    /// 1 when the code is the one last sent to the number, which is then used up.
    /// </summary>
    public static int Check(string phone, string code)
    {
        string sent;
        if (!sentCodes.TryGetValue(phone, out sent) || sent != code) return 0;
        sentCodes.Remove(phone);
        return 1;
    }
}
