/*
 * Scrolls a mesh's texture forever. Start sets the UVs to the object's lossy scale, so the texture
 * repeats scaleX by scaleY times across the mesh, then every frame sets the main texture offset to
 * _Speed times the elapsed time.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action
{
    public class UVScrollRepeat : MonoBehaviour 
	{
        [SerializeField]
        private Vector2 _Speed = new Vector2();
        
        private void Start() {

            var mr = GetComponent<MeshRenderer>();
            var mesh = GetComponent<MeshFilter>().mesh;
            var scaleX = transform.lossyScale.x;
            var scaleY = transform.lossyScale.y;

            // These UV corners span 0 to the scale on each axis; a 3 by 2 object repeats the
            // texture 3 by 2 times.
            mesh.uv = new[]{
                new Vector2(0 , 0),
                new Vector2(scaleX , scaleY),
                new Vector2(scaleX , 0),
                new Vector2(0 , scaleY),
            };

            // Time is accumulated rather than read globally, so the scroll starts at zero when
            // this object starts. With a _Speed of (0.5, 0), the offset is (1, 0) after 2 s.
            var time = .0f;
            this.UpdateAsObservable().Subscribe(_ => {
                time += Time.deltaTime;
                var offset = _Speed * time;
                mr.material.SetTextureOffset("_MainTex", offset);
            });

        }
    }
}
