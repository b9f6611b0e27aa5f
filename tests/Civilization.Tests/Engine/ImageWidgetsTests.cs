/*
 * Checks the game's image components and video helper inside the running game that the "Game"
 * collection shares. Each test builds its own GameObjects and drives frames through the fixture
 * until callbacks or state changes arrive, then destroys what it built. Reflection fills private
 * serialized fields so that components see the data a prefab would hold.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Civilization.Core.Var;
using Civilization.Launch.Binders;
using Civilization.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The prefab images and the video helper as the game uses them: loading through the game's
    /// assets and atlases, state lines switched by their owner, a video that plays or is skipped.
    /// </summary>
    [Collection("Game")]
    public class ImageWidgetsTests
    {
        /// <summary>
        /// The shared running game; Frames and FramesUntil advance its player loop, and Run sends
        /// it console commands such as clicks.
        /// </summary>
        private readonly RunningGame mGame;

        public ImageWidgetsTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>A field as the prefab's serialized data holds it.</summary>
        private static void Serialized(object target, Type declaring, string field, object value)
        {
            // Private fields of a base class are not found through the derived type's GetField, so
            // the caller names the declaring type, as with CImage for m_AtlasName; a wrong name
            // gives null and SetValue then throws.
            declaring.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>A 1x1 PNG, the background art of the test.</summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==";

        [Fact]
        public void RawImageLoadsItsTextureAndReleasesItOnce()
        {
            GameObject bg = new GameObject("WarBg", typeof(RectTransform));
            CRawImage image = bg.AddComponent<CRawImage>();
            List<bool> loaded = new List<bool>();

            // The texture is written under Resources.root so that the folder "UI/Texture/" and the
            // name "war_bg" passed to SetRawImage resolve to it.
            string folder = System.IO.Path.Combine(Resources.root, "UI", "Texture");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "war_bg.png"), Convert.FromBase64String(Png));
            image.SetRawImage("UI/Texture/", "war_bg", "default", false, (ok, store) => loaded.Add(ok));
            // Waits up to 30 frames; the assertion below then requires exactly one callback, and
            // one reporting success.
            mGame.FramesUntil(() => loaded.Count > 0, 30);

            Assert.Equal(new[] { true }, loaded);
            Assert.Equal("war_bg", image.texture.name);
            // Discrete releases once: the first call returns true and clears the texture, and the
            // second returns false because nothing is left.
            Assert.True(image.Discrete());
            Assert.Null(image.texture);
            Assert.False(image.Discrete());
            UnityEngine.Object.Destroy(bg);
        }

        [Fact]
        public void PhotoImageAnswersOnlyTheLatestPortraitRequest()
        {
            GameObject hero = new GameObject("Icon", typeof(RectTransform));
            CPhotoImage photo = hero.AddComponent<CPhotoImage>();
            List<string> answers = new List<string>();

            // Both requests go out before either can load, so only the second callback may answer;
            // the three extra frames give a late first answer time to show up.
            photo.SetTexture("hero_101", "head", (ok, store) => answers.Add("101 " + ok));
            photo.SetTexture("hero_102", "head", (ok, store) => answers.Add("102 " + ok));
            mGame.FramesUntil(() => answers.Count > 0, 30);
            mGame.Frames(3);
            Assert.Equal(new[] { "102 True" }, answers);
            Assert.Equal("hero_102", photo.TextureName);

            // These asserts run without frames in between, so a request for the name already
            // shown, or an empty request, answers at once; the empty one reports false and clears
            // overrideSprite.
            photo.SetTexture("hero_102", "head", (ok, store) => answers.Add("same " + ok));
            photo.SetTexture(string.Empty, string.Empty, (ok, store) => answers.Add("none " + ok));
            Assert.Equal(new[] { "102 True", "same True", "none False" }, answers);
            Assert.Null(photo.overrideSprite);
            UnityEngine.Object.Destroy(hero);
        }

        [Fact]
        public void PrefixLinesStartInactiveAndLightWhenTheirConditionIsMet()
        {
            ImageAtlas atlas = AtlasManager.Instance.GetAtlas("TalentLines");
            Sprite off = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            off.name = "line_off";
            Sprite on = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            on.name = "line_on";
            Serialized(atlas, typeof(ImageAtlas), "m_Sprites", new[] { off, on });
            Serialized(atlas, typeof(ImageAtlas), "mSpriteDic", null);

            GameObject cell = new GameObject("Line_3", typeof(RectTransform));
            // Components added to an inactive object do not run Awake until it is activated, so
            // the lines and their serialized fields are in place before the cell wakes.
            cell.SetActive(false);
            PrefixLineCell prefix = cell.AddComponent<PrefixLineCell>();
            prefix.lines = new List<CStateImage>();
            for (int i = 0; i < 2; i++)
            {
                CStateImage line = new GameObject("Line" + i, typeof(RectTransform)).AddComponent<CStateImage>();
                line.transform.SetParent(cell.transform, false);
                Serialized(line, typeof(CImage), "m_AtlasName", "TalentLines");
                Serialized(line, typeof(CStateImage), "m_StateSprites", new List<string> { "line_off", "line_on" });
                prefix.lines.Add(line);
            }
            // A null entry checks that switching tolerates gaps; the asserts look only at the
            // first two entries.
            prefix.lines.Add(null);
            cell.SetActive(true);
            prefix.Active = true;

            // After a frame the lines show line_off even though Active was set to true before
            // activation; setting it again lights them.
            mGame.Frames(1);
            Assert.All(prefix.lines.GetRange(0, 2), line => Assert.Equal("line_off", line.overrideSprite.name));
            prefix.Active = true;
            Assert.All(prefix.lines.GetRange(0, 2), line => Assert.Equal("line_on", line.overrideSprite.name));
            prefix.Active = false;
            Assert.All(prefix.lines.GetRange(0, 2), line => Assert.Equal("line_off", line.overrideSprite.name));
            UnityEngine.Object.Destroy(cell);
        }

        private VideoPlayerHelper Video(string name)
        {
            GameObject panel = new GameObject(name, typeof(RectTransform));
            RawImage screen = new GameObject("Screen", typeof(RectTransform)).AddComponent<RawImage>();
            screen.transform.SetParent(panel.transform, false);
            GameObject back = new GameObject("BtnBack", typeof(RectTransform));
            back.transform.SetParent(panel.transform, false);
            back.AddComponent<Button>();
            // The VideoPlayer and AudioSource sit on the back button's object, which AddComponet
            // receives together with the screen.
            back.AddComponent<UnityEngine.Video.VideoPlayer>();
            back.AddComponent<AudioSource>();
            VideoPlayerHelper helper = panel.AddComponent<VideoPlayerHelper>();
            helper.AddComponet(screen, back.transform);
            return helper;
        }

        [Fact]
        public void VideoEndsOrIsSkippedWithOneCompletion()
        {
            VideoPlayerHelper played = Video("IntroVideo");
            List<string> done = new List<string>();
            VarStore store = VarStore.CreateVarStore();
            store.AddString("intro");
            played.AddPlayCompleteDel(v => done.Add("played " + v.GetString(0)), store);
            played.InitData("Video/intro");
            mGame.Frames(3);
            // While the video plays the back button sits at y 500, and after completion it returns
            // to 0.
            Assert.Equal(500f, played.mBackBtn.transform.localPosition.y);
            Assert.NotNull(played.image.texture);
            mGame.Frames(5);
            Assert.Equal(new[] { "played intro" }, done);
            Assert.Equal(0f, played.mBackBtn.transform.localPosition.y);

            VideoPlayerHelper skipped = Video("SkipVideo");
            // The store may be null when the completion delegate ignores its argument.
            skipped.AddPlayCompleteDel(v => done.Add("skipped"), null);
            skipped.InitData("Video/intro");
            mGame.Frames(1);
            // The second click must not complete the video a second time: done gains exactly one
            // "skipped".
            Assert.Contains("clicked SkipVideo/BtnBack", mGame.Run("click SkipVideo/BtnBack"));
            mGame.Run("click SkipVideo/BtnBack");
            mGame.Frames(10);
            Assert.Equal(new[] { "played intro", "skipped" }, done);
            UnityEngine.Object.Destroy(played.gameObject);
            UnityEngine.Object.Destroy(skipped.gameObject);
        }
    }
}
