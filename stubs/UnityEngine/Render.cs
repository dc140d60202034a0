// Stand-in for UnityEngine's rendering and audio components: Sprite, SpriteRenderer, TextMesh and a silent AudioSource.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public int playCount;

        public void Play() { playCount++; }
    }
}
