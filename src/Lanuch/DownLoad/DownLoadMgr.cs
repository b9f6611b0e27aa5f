/*
 * Declares callback shapes for an update: completion with a total size and extract flag, ongoing
 * speed, progress and size, an error message, and extraction progress both overall and per
 * package.
 */
using Civilization.Launch.Utils;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Civilization.Lanuch.DownLoad
{
    /// <summary>
    /// Callers invoking through this type may omit the last two arguments, which then become 0 and
    /// false.
    /// </summary>
    public delegate void UpdateCallBack(bool isUpdate, float sumUpdateSize = 0.0f, bool isExtract = false);

    public delegate void UpdateProgress(float curUpdateSpeed, float curProgress, float curUpdateSize);

    public delegate void UpdateError(string error);

    public delegate void ExtractProgress(float fProgress, float fSinglePackageProgress);
}
