// Stand-in for NGUI's label: it holds the text it would draw.
public class UILabel : UnityEngine.MonoBehaviour
{
    public string text;
}
