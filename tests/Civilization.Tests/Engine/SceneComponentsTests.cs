/*
 * Exercises scene components by ticking the engine directly at thirty frames a second. The tests
 * cover the timer drivers' registered delegates and their order within a frame, MeshDeep's sorting
 * of every renderer under an effect, and ResGenerator's spread of resources over a 20 by 20 area.
 * Each test builds its objects, ticks, checks the result and destroys the objects at once. The
 * Frames collection keeps these ticks from overlapping those of other tests.
 */
using System.Collections.Generic;
using Civilization.Core.Timer;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The scene components that do their work on the engine's frames or at their start: the timer
    /// drivers, the renderer sorting of an effect, the resource spread of a map area.
    /// </summary>
    [Collection("Frames")]
    public class SceneComponentsTests
    {
        private static void Run(int frames)
        {
            // Each tick advances the engine by 1/30 s, so Run(2) is two full frames.
            for (int i = 0; i < frames; i++)
                UnityEngine.Engine.Tick(1f / 30f);
        }

        [Fact]
        public void TimerDriversRunTheirDelegatesEveryFrameAndOutliveTheScene()
        {
            GameObject timers = new GameObject("Timers");
            TimerDriver driver = timers.AddComponent<TimerDriver>();
            TimerSystemDriver system = timers.AddComponent<TimerSystemDriver>();
            // Adding the drivers marks their object to survive scene changes.
            Assert.True(timers.m_DontDestroy);
            List<string> calls = new List<string>();
            int first = 0;
            // A second registration replaces the first, so the counter registered here stays at 0
            // while "logic" runs every frame.
            driver.RegistTimerUpdate(() => first++);
            driver.RegistTimerUpdate(() => calls.Add("logic"));
            system.RegistTimerLateUpdate(() => calls.Add("late"));
            system.RegistTimerUpdate(() => calls.Add("system"));

            Run(2);
            Assert.Equal(0, first);
            // Within one frame, the driver's update runs first, then the system's update, then the
            // system's late update.
            Assert.Equal(new[] { "logic", "system", "late", "logic", "system", "late" }, calls);

            calls.Clear();
            // After unregistering, neither driver calls anything on the next two frames.
            driver.UnRegistTimerUpdate();
            system.UnRegistTimerUpdate();
            Run(2);
            Assert.Empty(calls);
            Object.DestroyImmediate(timers);
        }

        [Fact]
        public void MeshDeepSortsEveryMeshUnderTheEffect()
        {
            GameObject effect = new GameObject("Effect");
            effect.SetActive(false);
            MeshDeep deep = effect.AddComponent<MeshDeep>();
            // Both fields are private and are set by reflection while the effect is inactive, so
            // they are in place before the component first runs.
            typeof(MeshDeep).GetField("sortingOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(deep, 7);
            typeof(MeshDeep).GetField("strLayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(deep, "Effect");
            MeshRenderer mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
            mesh.transform.SetParent(effect.transform, false);
            SkinnedMeshRenderer skin = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
            // The skinned renderer sits two levels down, so the check covers the whole subtree and
            // both renderer types.
            skin.transform.SetParent(mesh.transform, false);
            effect.SetActive(true);

            Run(1);
            Assert.Equal("Effect", mesh.sortingLayerName);
            Assert.Equal(7, mesh.sortingOrder);
            Assert.Equal("Effect", skin.sortingLayerName);
            Assert.Equal(7, skin.sortingOrder);

            // SetSorting applies its layer and order at once, without waiting for a frame.
            deep.SetSorting("Top", 20);
            Assert.Equal("Top", mesh.sortingLayerName);
            Assert.Equal(20, skin.sortingOrder);
            Object.DestroyImmediate(effect);
        }

        [Fact]
        public void ResGeneratorSpreadsTheWeightedResourcesOutsideTheAreaCentre()
        {
            GameObject map = new GameObject("ResGenerator");
            map.SetActive(false);
            ResGenerator generator = map.AddComponent<ResGenerator>();
            // With a ratio of 1, every tile outside the centre range gets a resource, so the set
            // of kinds collected below never contains 0.
            generator.ResRatioInArea = 1f;
            generator.resConfig = new[]
            {
                new ResGenerator.ResInfo { Id = 1, level = 1, Weight = 0.5f },
                new ResGenerator.ResInfo { Id = 3, level = 2, Weight = 0.5f },
            };
            map.SetActive(true);
            Run(1);
            // Ins points to the generator once its first frame has run.
            Assert.Same(generator, ResGenerator.Ins);

            List<IntVector2> tiles = new List<IntVector2>();
            for (int x = 0; x < 20; x++)
                for (int y = 0; y < 20; y++)
                    tiles.Add(new IntVector2(x, y));
            // Product returns one value per tile, in the same order as the tiles list, around the
            // centre tile (10, 10).
            short[] res = generator.Product(tiles, new IntVector2(10, 10));

            HashSet<short> kinds = new HashSet<short>();
            for (int i = 0; i < tiles.Count; i++)
            {
                // Tiles within the centre range get 0; every other tile adds its value to the set
                // of kinds.
                if (generator.InCenterRange(tiles[i], new IntVector2(10, 10)))
                    Assert.Equal(0, res[i]);
                else
                    kinds.Add(res[i]);
            }
            // With equal weights over several hundred tiles, both configured resources have to
            // appear, and nothing else may appear.
            Assert.Equal(new HashSet<short> { 257, 770 }, kinds);
            Object.DestroyImmediate(map);
        }
    }
}
