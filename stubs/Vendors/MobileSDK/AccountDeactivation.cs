// Stand-in for the mobile SDK's account service as account deactivation uses it: the real-name match
// of an account (a name and an ID number), Sign in with Apple, the e-mail code and the deactivation of
// a role at the service. No service is reachable here: the first name and number matched for an
// account are the ones it holds for the run, Apple signs in a user of its own, and an e-mail code
// is shown in the log, as the mail would reach the player. Each answer goes back at once, as the SDK's
// message to Unity does, to the game's AidedService under the callback name it registered.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class AccountDeactivation
{
    private const int SUCCESS = 1;
    private const int REFUSED = 0;

    // account -> the name and ID number matched for it.
    private static readonly Dictionary<string, string> realNames = new Dictionary<string, string>();
    // account id -> the code last mailed for it.
    private static readonly Dictionary<string, string> mailedCodes = new Dictionary<string, string>();
    private static readonly string appleUser = Guid.NewGuid().ToString("N");
    private static readonly System.Random random = new System.Random();

    public static void MatchingRole(string identity, string realName, string account)
    {
        bool matched = Matches(identity, realName, account, true);
        Answer("OnMatchingRoleResult", matched ? SUCCESS : REFUSED, matched ? "matched" : "The name and ID number do not match the account's.");
    }

    /// <summary>
    /// The role goes with the name and number matched for its account, which the service then forgets.
    /// </summary>
    public static void DestructionRole(string identity, string realName, string account, string role)
    {
        bool matched = Matches(identity, realName, account, false);
        if (matched)
            realNames.Remove(account);
        Answer("OnDestructionRoleResult", matched ? SUCCESS : REFUSED, matched ? "role " + role + " deactivated" : "The name and ID number do not match the account's.");
    }

    public static void SignAppleLoginComplete()
    {
        Send("OnSignAppleLoginComplete", new Dictionary<string, object>
        {
            { "loginStr", "apple_" + appleUser },
            { "appleToken", Guid.NewGuid().ToString("N") },
        });
    }

    public static void AuthEmailRole(string accountId)
    {
        string code = random.Next(100000, 1000000).ToString();
        mailedCodes[accountId] = code;
        Debug.Log("Mail to account " + accountId + ": your code to deactivate the role is " + code);
        Answer("OnAuthemailRole", SUCCESS, "code sent");
    }

    public static void DestructionRoleAccount(string accountId, string role, string authCode)
    {
        string code;
        bool valid = mailedCodes.TryGetValue(accountId, out code) && code == authCode;
        if (valid)
            mailedCodes.Remove(accountId);
        Answer("OnDestructionRoleAccount", valid ? SUCCESS : REFUSED, valid ? "role " + role + " deactivated" : "The code is wrong.");
    }

    /// <summary>
    /// A name and number given match an account that holds none yet, which then holds them
    /// (when remember is set); otherwise they must be the ones it holds.
    /// </summary>
    private static bool Matches(string identity, string realName, string account, bool remember)
    {
        if (string.IsNullOrEmpty(identity) || string.IsNullOrEmpty(realName) || string.IsNullOrEmpty(account))
            return false;
        string given = realName + "\n" + identity;
        string held;
        if (!realNames.TryGetValue(account, out held))
        {
            if (!remember)
                return false;
            realNames[account] = held = given;
        }
        return held == given;
    }

    private static void Answer(string callback, int msgcode, string message)
    {
        Send(callback, new Dictionary<string, object> { { "msgcode", msgcode }, { "message", message } });
    }

    /// <summary>
    /// The game's AidedService (Helper.Sdk.Aided) runs the handler it registered under the name.
    /// </summary>
    private static void Send(string callback, Dictionary<string, object> data)
    {
        Type helper = Type.GetType("Civilization.Core.Helpers.Helper, Civilization");
        object sdk = helper == null ? null : helper.GetField("Sdk").GetValue(null);
        object aided = sdk == null ? null : sdk.GetType().GetProperty("Aided").GetValue(sdk);
        if (aided == null)
            return;
        aided.GetType().GetMethod("Execute").Invoke(aided, new object[] { callback, JsonSerializer.Serialize(data) });
    }
}
