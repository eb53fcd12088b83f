using UnityEngine;
public class UVAnim : MonoBehaviour {
    private Renderer rend;
    private Vector2 uvOffset;
    public Vector2 Direction;
    public float speed;
    // Use this for initialization
    void Awake () {
        rend = GetComponent<Renderer>();
    }
	
	// Update is called once per frame
	void Update () {
        // Renderer.material makes a per-object copy on first access; the offset keeps accumulating
        // unbounded.
        rend.material.SetTextureOffset("_Layer1Tex", uvOffset += new Vector2(Time.deltaTime * speed * Direction.x, Time.deltaTime * speed * Direction.y));
    }
}
