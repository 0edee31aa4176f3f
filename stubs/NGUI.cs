// Stand-in for NGUI's UISprite (a renderer widget): only its alpha.
public class UISprite : UnityEngine.MonoBehaviour
{
	public float alpha = 1f;
}
