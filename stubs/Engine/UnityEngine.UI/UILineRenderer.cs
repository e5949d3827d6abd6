// Plain stand-in of UnityEngine.UI.Extensions.UILineRenderer (Unity UI Extensions): a graphic holding a polyline's points.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value; }
        }
    }
}
