/*
 * Checks units end to end against the shared server: which units get content and how their
 * renderer is set, how the mesh follows ratio, size and bend, how views are counted inside the
 * camera viewport, and how a session restart moves a unit to a new id. Every registered view is
 * recorded as the unit id followed by its count, so tests can wait for a given count with Run.
 */
using Evmera.Checks;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Evmera.Tests {
    public class UnitTests : SceneTest {
        private List<string> views = new List<string>();

        public UnitTests(ServerFixture fixture) : base(fixture) {
            ResultsManager.OnViewRegistered += (string id, int count) => views.Add(id + " " + count);
        }

        [Fact]
        public void UnitsShowTheirContentAndVideoOpensOnClick() {
            Activate();
            List<string> events = new List<string>();
            Unit.OnActivated += (string id, GameObject gameObject) => events.Add(id);
            Unit.onOpen += (GameObject gameObject) => events.Add("open");
            Unit.onVideoDone += (GameObject gameObject) => events.Add("done");
            Unit.onClose += (GameObject gameObject) => events.Add("close");
            // The portrait video unit is expected to get no content, so only three activations
            // arrive. The image unit's colour and disabled renderer are set first to show that
            // content keeps the colour and turns the renderer back on.
            Unit image = AddUnit(UnitType.Image, Ratio.Landscape, 5f);
            Unit html = AddUnit(UnitType.Image, Ratio.Square, 5f);
            Unit video = AddUnit(UnitType.Video, Ratio.Square, 5f);
            Unit none = AddUnit(UnitType.Video, Ratio.Portrait, 5f);
            MeshRenderer renderer = image.GetComponent<MeshRenderer>();
            renderer.material.color = new Color(1f, 0.5f, 0.25f, 1f);
            renderer.enabled = false;
            Assert.True(Run(() => events.Count == 3));
            Assert.Contains(image.id, events);
            Assert.Equal("AdShader", renderer.material.shader.name);
            Assert.Equal(18, renderer.material.mainTexture.height);
            Assert.Equal(new Color(1f, 0.5f, 0.25f, 1f), renderer.material.color);
            Assert.True(renderer.enabled);
            Assert.Equal(256, html.GetComponent<MeshRenderer>().material.mainTexture.width);
            events.Clear();
            // Clicking the unit without content raises nothing; the video unit raises open, done
            // and close in that order.
            none.OnPointerClick(new PointerEventData());
            video.OnPointerClick(new PointerEventData());
            Assert.Equal(new string[] { "open", "done", "close" }, events);
        }

        [Fact]
        public void MeshFollowsRatioSizeAndBend() {
            // No session is activated: the mesh is built from the configuration alone after one
            // frame.
            Unit landscape = AddUnit(UnitType.Image, Ratio.Landscape, 5f);
            Unit portrait = AddUnit(UnitType.Image, Ratio.Portrait, 5f);
            portrait.configuration.matchWidthOrHeight = WidthHeight.Height;
            Unit concave = AddUnit(UnitType.Image, Ratio.Square, 5f);
            concave.configuration.bend = true;
            concave.configuration.radius = 1f;
            Unit convex = AddUnit(UnitType.Image, Ratio.Square, 5f);
            convex.configuration = concave.configuration;
            convex.configuration.bendAxis = Axis.Y;
            convex.configuration.concaveOrConvex = ConcaveConvex.Convex;
            Engine.Frame(0.1f);
            // With size 1 the landscape unit matches width, so its height is 0.5625; the portrait
            // unit matches height, so its width is 0.5625.
            Assert.Equal(0.5625, Extent(landscape, (Vector3 v) => v.y), 3);
            Assert.Equal(0.5625, Extent(portrait, (Vector3 v) => v.x), 3);
            Assert.Same(landscape.GetComponent<MeshFilter>().mesh, landscape.GetComponent<MeshCollider>().sharedMesh);
            // The first vertex bends toward negative z for a concave mesh and toward positive z
            // for a convex one.
            Assert.True(concave.GetComponent<MeshFilter>().mesh.vertices[0].z < 0f);
            Assert.True(convex.GetComponent<MeshFilter>().mesh.vertices[0].z > 0f);
        }

        [Fact]
        public void ViewsCountInTheViewportAndTintClearsOnTheFirst() {
            Activate();
            Unit front = AddUnit(UnitType.Image, Ratio.Landscape, 5f);
            // The camera sits at the origin facing positive z, so this unit is behind it.
            Unit behind = AddUnit(UnitType.Image, Ratio.Landscape, -5f);
            MeshRenderer renderer = front.GetComponent<MeshRenderer>();
            // Count 0 comes first and dims the colour by 0.33; count 1 restores full white.
            Assert.True(Run(() => views.Contains(front.id + " 0")));
            Assert.Equal(new Color(1f - 0.33f, 1f - 0.33f, 1f - 0.33f, 1f), renderer.material.color);
            Assert.True(Run(() => views.Contains(front.id + " 1")));
            Assert.Equal(new Color(1f, 1f, 1f, 1f), renderer.material.color);
            // The unit behind the camera still gets count 0 but never count 1.
            Assert.Contains(behind.id + " 0", views);
            Assert.DoesNotContain(behind.id + " 1", views);
            renderer.enabled = false;
            Run(() => false, 30);
            Assert.DoesNotContain(front.id + " 2", views);
        }

        [Fact]
        public void RestartUpdatesUnitAndViewsCountUnderItsNewId() {
            Activate();
            List<string> updated = new List<string>();
            Unit.OnUpdated += (string id, GameObject gameObject) => updated.Add(id);
            Unit unit = AddUnit(UnitType.Image, Ratio.Landscape, 5f);
            Assert.True(Run(() => views.Contains(unit.id + " 1")));
            string first = unit.id;
            // After the restart the unit reports a new id, and every view under the old id comes
            // before count 0 under the new one.
            server.EndSessions();
            Assert.True(Run(() => updated.Count == 1 && views.Contains(updated[0] + " 1")));
            Assert.NotEqual(first, updated[0]);
            Assert.True(views.FindLastIndex((string view) => view.StartsWith(first)) < views.IndexOf(updated[0] + " 0"));
        }

        /// <summary>
        /// Span along one axis: largest minus smallest vertex coordinate.
        /// </summary>
        private static float Extent(Unit unit, Func<Vector3, float> axis) {
            Vector3[] vertices = unit.GetComponent<MeshFilter>().mesh.vertices;
            return vertices.Max(axis) - vertices.Min(axis);
        }
    }
}
