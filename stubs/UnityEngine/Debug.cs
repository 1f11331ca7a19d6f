// A plain stand-in for the Unity engine, not the engine: logging, gizmos and editor attributes.
using System;
using Matrix4x4 = System.Numerics.Matrix4x4;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Draws nothing: prints one line a call, with the centre in world space through matrix.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.Identity;

        public static void DrawSphere(Vector3 center, float radius)
        {
            Print("Sphere", center, "radius " + radius);
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            Print("Cube", center, "size " + size);
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            Print("WireCube", center, "size " + size);
        }

        private static void Print(string shape, Vector3 center, string size)
        {
            Vector3 world = System.Numerics.Vector3.Transform(center, matrix);
            Console.WriteLine("Gizmo " + shape + " at " + world + " " + size + " " + color);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is ignored in this stub, unlike Unity, which keeps it in the menuItem
        /// field.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored here, unlike Unity, which keeps it in the header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
