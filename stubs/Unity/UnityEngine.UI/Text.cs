// Stand-in for Unity: UnityEngine.UI.Text (the legacy text component: its string).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
