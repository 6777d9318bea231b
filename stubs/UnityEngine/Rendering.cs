// Stand-in for the Unity engine: Color, Sprite, SpriteRenderer, LineRenderer, Gradient, ParticleSystem and Camera.
// Nothing is drawn: the renderers hold what would be drawn, for the host to read.
namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1.0f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color magenta => new Color(1.0f, 0.0f, 1.0f);

        /// <summary>
        /// Gives the four channels with two decimals in parentheses, unlike Unity, whose text
        /// starts with RGBA.
        /// </summary>
        public override string ToString() => $"({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    // Blank art.
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1.0f, 1.0f, 1.0f);
        public bool enabled = true;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = new GradientColorKey[0];

        // Handed out and taken in as copies, as in Unity.
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = (GradientColorKey[])value.Clone();
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] m_Positions = new Vector3[0];
        private Gradient m_ColorGradient = new Gradient();

        public float widthMultiplier = 1.0f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public Gradient colorGradient
        {
            get => Copy(m_ColorGradient);
            set => m_ColorGradient = Copy(value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        private static Gradient Copy(Gradient gradient)
        {
            Gradient copy = new Gradient();
            copy.colorKeys = gradient.colorKeys;
            return copy;
        }

        internal override Component Clone()
        {
            LineRenderer clone = (LineRenderer)base.Clone();
            clone.m_Positions = (Vector3[])m_Positions.Clone();
            return clone;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = new Color(1.0f, 1.0f, 1.0f);
        public bool enableEmission = true;
        public float duration = 5.0f;
    }

    // An orthographic camera looking at the xy plane, on a screen of pixelWidth by pixelHeight.
    public class Camera : Component
    {
        public float orthographicSize = 5.0f;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary>
        /// Returns the first Camera found, whatever its tag, or null if there is none, unlike
        /// Unity, which looks for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        /// <summary>
        /// Always maps as an orthographic camera that looks down z and ignores its own rotation,
        /// unlike Unity, which uses the camera's projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float flUnitsPerPixel = orthographicSize * 2.0f / pixelHeight;
            Vector3 vecCenter = transform.position;
            return new Vector3(vecCenter.x + (position.x - pixelWidth / 2.0f) * flUnitsPerPixel,
                               vecCenter.y + (position.y - pixelHeight / 2.0f) * flUnitsPerPixel,
                               vecCenter.z + position.z);
        }
    }
}
