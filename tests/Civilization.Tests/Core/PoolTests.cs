/*
 * Covers two pools. SmokePools hands out active copies of a template GameObject and parks returned
 * ones inactive under its own object beneath the given root. CacheInfo recycles entries: Destroy
 * returns an entry with its fields reset, and the next CreateVar hands that same entry out again.
 */
using Civilization.Core.Asset;
using Civilization.Core.Pools;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Core
{
    [Collection("Frames")]
    public class PoolTests
    {
        [Fact]
        public void SmokeInstancesAreReusedAndKeptUnderThePool()
        {
            // BattleResUtils hands the pool an instance of the loaded smoke as its template.
            GameObject root = new GameObject("PoolHelper");
            SmokePools smoke = new SmokePools();
            smoke.PoolName = "smoke";
            smoke.SetRoot(root);
            GameObject template = new GameObject("Effect_CavalryRun");
            // With template and count 1, a pop hands out a copy, never the template itself.
            smoke.CreatePrefab(template, 1);

            GameObject first = smoke.PopItem();
            Assert.NotNull(first);
            Assert.NotSame(template, first);
            Assert.True(first.activeSelf);

            // With none idle, the smoke pool makes one under its own object.
            GameObject second = smoke.PopItem();
            Assert.NotSame(first, second);
            Assert.Equal("smoke", second.transform.parent.name);

            smoke.PushItem(first);
            Assert.False(first.activeSelf);
            // The pool's own object hangs under root, so a pushed item's grandparent is the root,
            // and the next pop reuses it.
            Assert.Same(root.transform, first.transform.parent.parent);
            Assert.Same(first, smoke.PopItem());
        }

        [Fact]
        public void CacheEntriesComeBackClearedFromThePool()
        {
            CacheInfo info = CacheInfo.CreateVar();
            info.strFileName = "UI/LoginPanel";
            info.iUseTimes = 3;
            info.Destroy();

            CacheInfo again = CacheInfo.CreateVar();
            Assert.Same(info, again);
            Assert.Equal(string.Empty, again.strFileName);
            Assert.Equal(0, again.iUseTimes);
            // Only one entry was returned, so a second CreateVar with nothing idle makes a new
            // object.
            Assert.NotSame(again, CacheInfo.CreateVar());
        }
    }
}
