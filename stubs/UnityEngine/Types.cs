// Stand-in for the Unity engine, not the engine: the plain data types and attributes that src/
// names.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float inX, float inY)
        {
            x = inX;
            y = inY;
        }

        public static implicit operator Vector3(Vector2 inVector)
        {
            return new Vector3(inVector.x, inVector.y, 0f);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float inR, float inG, float inB, float inA = 1f)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        /// <summary>
        /// Yellow here is pure (1, 1, 0), while Unity's Color.yellow is (1, 0.92, 0.016), so yellow
        /// from this stub does not equal yellow from the engine.
        /// </summary>
        public static Color yellow => new Color(1f, 1f, 0f);

        public override string ToString()
        {
            return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float inX, float inY, float inWidth, float inHeight)
        {
            x = inX;
            y = inY;
            width = inWidth;
            height = inHeight;
        }

        public bool Contains(Vector2 inPoint)
        {
            return inPoint.x >= x && inPoint.x < x + width && inPoint.y >= y && inPoint.y < y + height;
        }

        public override string ToString()
        {
            // Unity's Rect.ToString labels each value, as in "(x:0.00, y:0.00, width:10.00,
            // height:5.00)"; this stub prints unlabelled default float text with width and height
            // joined by an "x".
            return "(" + x + ", " + y + ", " + width + "x" + height + ")";
        }
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset(int inLeft, int inRight, int inTop, int inBottom)
        {
            left = inLeft;
            right = inRight;
            top = inTop;
            bottom = inBottom;
        }
    }

    public class Font : Object
    {
    }

    public class Texture2D : Object
    {
        private Color[] m_Pixels;

        public Texture2D(int inWidth, int inHeight)
        {
            m_Pixels = new Color[inWidth * inHeight];
        }

        public void SetPixels(Color[] inColors)
        {
            m_Pixels = inColors;
        }

        /// <summary>
        /// There is no GPU copy to upload to.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public TextAnchor alignment;
        public RectOffset padding;
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public enum EventType
    {
        MouseDown,
        Repaint
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>
    /// The members take ordinal values 0 to 10 here, not Unity's key codes (Return is 13 and Escape
    /// is 27 there), so casting a key to or from int gives different numbers.
    /// </summary>
    public enum KeyCode
    {
        None,
        Return,
        Escape,
        BackQuote,
        Alpha0,
        M,
        N,
        F6,
        F10,
        F11,
        LeftAlt
    }

    /// <summary>
    /// There is no camera in the stand-in, so main is null.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => null;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Without a camera the screen point is the world point's x and y.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera inCamera, Vector3 inWorldPoint)
        {
            return new Vector2(inWorldPoint.x, inWorldPoint.y);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type inType)
        {
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// src/ only names this namespace.
    /// </summary>
    public static class SceneManager
    {
    }
}
