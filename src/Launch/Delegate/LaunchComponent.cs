/*
 * Callbacks invoked when an image atlas or a texture atlas finishes loading; when the caller omits
 * the VarStore argument, it defaults to null.
 */
using System;
using Civilization.Core.Var;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.Rendering;
using UnityEngine.Profiling;
using Civilization.Launch.Event;

namespace Civilization.Launch.Delegate
{
    public delegate void ImageAtlasLoadedDelegate (ImageAtlas imageAtlas, VarStore varStore = null);

    public delegate void TextureAtlasLoadedDelegate (TextureAtlas textureAtlas, VarStore varStore = null);
}
