using UnityEngine;

/// <summary>
/// テクスチャアニメーション
/// </summary>
public class TextureAnimation : MonoBehaviour
{
	/// <summary>
	/// タイマー
	/// </summary>
	private float _Timer;

	/// <summary>
	/// メッシュレンダー
	/// </summary>
	private MeshRenderer _MeshRender;

	/// <summary>
	/// スピード
	/// </summary>
	[SerializeField]
	private Vector2 _Speed;

	// Use this for initialization
	void Start ()
	{
		_MeshRender = GetComponent<MeshRenderer>();

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		float x = this.transform.localScale.x;
		float y = this.transform.localScale.y;
		// The UVs are scaled by the object's scale so the texture tiles rather than stretches; the
		// vertex order must match the mesh's.
		mesh.uv = new Vector2[] {
			new Vector2(0,0), new Vector2(x,y),
			new Vector2(x,0), new Vector2(0,y),
		};
	}
	
	// Update is called once per frame
	void Update ()
	{
		_Timer += Time.deltaTime;
		var speed = _Speed * _Timer;

		// Reading .material makes a per-object copy of the material, so the offset is not shared.
		_MeshRender.material.SetTextureOffset("_MainTex", speed);
	}
}
