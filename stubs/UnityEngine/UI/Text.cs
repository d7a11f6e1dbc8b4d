// Stand-in for Unity's UI (UnityEngine.UI): Text, a Graphic showing a string.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        /// <summary>Null is stored as an empty string, as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
