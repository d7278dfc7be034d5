using System;

using UnityEngine;

namespace Evmera {
    /// <summary>
    /// Builds the unit's quad in the XY plane, facing -Z, 16:9, 9:16 or 1:1 with size as the width
    /// or the height. A bent quad lies on an arc of the radius, its ends toward -Z when concave.
    /// </summary>
    public sealed class ConfigureMesh {
        private const int BEND_SEGMENTS = 16;

        // One segment's two triangles, over its vertices 0 and 1 and the next segment's 2 and 3.
        private static readonly int[] QUAD = { 0, 1, 3, 0, 3, 2 };

        private Unit unit;

        public ConfigureMesh(Unit unit) {
            this.unit = unit;
        }

        public void InitMesh() {
            Unit.Configuration configuration = unit.configuration;
            float ratio = configuration.ratio == Ratio.Landscape ? 16f / 9f : configuration.ratio == Ratio.Portrait ? 9f / 16f : 1f;
            bool matchWidth = configuration.matchWidthOrHeight == WidthHeight.Width;
            float width = matchWidth ? configuration.size : configuration.size * ratio;
            float height = matchWidth ? configuration.size / ratio : configuration.size;
            bool alongX = configuration.bendAxis == Axis.X;
            float length = alongX ? width : height;
            float across = (alongX ? height : width) / 2f;
            int segments = configuration.bend ? BEND_SEGMENTS : 1;
            Vector3[] vertices = new Vector3[(segments + 1) * 2];
            Vector2[] uv = new Vector2[vertices.Length];
            int[] triangles = new int[segments * 6];

            for (int i = 0; i <= segments; i++) {
                float t = (float)i / segments;
                float along = (t - 0.5f) * length;
                float depth = 0f;

                if (configuration.bend) {
                    float angle = along / configuration.radius;
                    along = configuration.radius * (float)Math.Sin(angle);
                    depth = configuration.radius * (1f - (float)Math.Cos(angle));

                    if (configuration.concaveOrConvex == ConcaveConvex.Concave) {
                        depth = -depth;
                    }
                }

                // The two vertices of a step are ordered so that QUAD winds clockwise as seen from -Z.
                vertices[i * 2] = alongX ? new Vector3(along, -across, depth) : new Vector3(across, along, depth);
                vertices[i * 2 + 1] = alongX ? new Vector3(along, across, depth) : new Vector3(-across, along, depth);
                uv[i * 2] = alongX ? new Vector2(t, 0f) : new Vector2(1f, t);
                uv[i * 2 + 1] = alongX ? new Vector2(t, 1f) : new Vector2(0f, t);
            }

            for (int i = 0; i < triangles.Length; i++) {
                triangles[i] = i / 6 * 2 + QUAD[i % 6];
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            unit.GetComponent<MeshFilter>().mesh = mesh;
            unit.GetComponent<MeshCollider>().sharedMesh = mesh;
        }
    }
}
