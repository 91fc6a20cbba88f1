/*
 * Debug spawner: pressing Y drops one faller into every column of every side at once, using
 * inspector values and a 1 s setup pause.
 */
using UnityEngine;

public class FallerTester : MonoBehaviour {
    public float speed;
    public float fallers_per_side;
    public float num_sides;
    public float emitZ;
    public bool stopped;
    public Faller FallerPrefab;
    private Faller inst;
    public Catcher target;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Y)){
            for (int i = 0; i < num_sides; i++) {
                for (int j = 0; j < fallers_per_side; j++) {
                    inst = Instantiate(FallerPrefab, transform.position, transform.rotation);
                    // j is passed as the column and i as the side, in Create's parameter order.
                    inst.Create(speed, stopped, fallers_per_side, j, i, emitZ, 1f, target, num_sides);
                }
            }
        }
	}
}
