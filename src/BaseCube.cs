/*
 * Rotates the base cube that fallers land on, and tracks which face is turned toward them in
 * facerot. Each frame Update picks one mode: an idle spin when rotation is off, an instant snap,
 * or a turn animated along a curve. PingStart turns input rotation on, and PingEnd turns it off
 * and removes every child tagged Faller. Catcher reads GetFaceRot to map a falling block's side
 * onto a cube face, and calls ClearRow to remove or lower landed blocks.
 */
using UnityEngine;

public class BaseCube : MonoBehaviour {
    public AnimationCurve curve;
    public float animtime;
    public AnimationCurve badcurve;
    public float badanimtime;
    public bool rotenabled;
    public bool noanim;
    public float idlerotspeed;
    private float rot_t0;
    private int currentrot;
    private int dir;
    private float rotdeg;
    private int facerot;

    // Use this for initialization
    void Start () {
        currentrot = 0;
        rotdeg = 90.0f;
        facerot = 0;
    }
	
	// Update is called once per frame
	void Update () {
        if (rotenabled){
            if (noanim){
                NoAnimRotInput();
            } else {
                RotInput();
            }
        } else {
            IdleRot();
        }
    }

    void FixedUpdate(){
        
    }

    public void PingStart(){
        rotenabled = true;
    }

    public void PingEnd(){
        rotenabled = false;
        ClearAll();
    }

    public void ClearAll(){
        // Unity defers Destroy to the end of the frame, so removing children here doesn't disturb
        // the loop.
        foreach (Transform child in transform){
            if (child.tag == "Faller"){
                Destroy(child.gameObject);
            }
        }
    }

    public void ClearRow(int side, int level){
        foreach(Transform child in transform){
            Faller fall = child.GetComponent<Faller>();
            // The tag is tested first, so the && short-circuit keeps fall from being read on
            // children that have no Faller.
            if (child.tag == "Faller" && fall.side == side){
                // Blocks in the cleared row are removed and those above drop one level, matching
                // what Catcher does to its grid.
                if (fall.rownum == level){
                    Destroy(child.gameObject);
                } else if (fall.rownum > level) {
                    fall.BumpDown();
                }
            }
        }
    }

    private void IdleRot(){
        transform.Rotate(0, 0, idlerotspeed*Time.deltaTime);
    }

    private void NoAnimRotInput(){
        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Mouse0)){
            // C#'s % keeps the sign of the dividend, so facerot ranges from -3 to 3. From 0, four
            // presses of A give -1, -2, -3, then -4%4 = 0.
            facerot = ((facerot-1)%4);
        }
        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.Mouse1)){
            facerot = ((facerot+1)%4);
        }
        transform.localEulerAngles = new Vector3(0,0,-90*facerot);
    }

    private void RotInput(){
        //rotate with an anim curve
        if (currentrot == 0){
            // GetKey checks held keys, so holding a key chains one turn after another. While a
            // turn runs, only fresh presses change facerot.
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.Mouse0)){
                currentrot = 1;
                rot_t0 = Time.time;
                facerot = ((facerot-1)%4);
            } else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)|| Input.GetKey(KeyCode.Mouse1)){
                currentrot = -1;
                rot_t0 = Time.time;
                facerot = ((facerot+1)%4);
            }
        } else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Mouse0)){
            facerot = ((facerot-1)%4);
        } else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)|| Input.GetKeyDown(KeyCode.Mouse1)){
            facerot = ((facerot+1)%4);
        }
        if (currentrot != 0){
            // facerot already holds the target face, so the angle starts at the previous face and
            // the curve adds the turn. Example: facerot goes 0 to -1 with currentrot 1, giving 90
            // - 90 + curve·90, which is 0° at curve 0 and 90° = -90·(-1) at curve 1.
            transform.localEulerAngles = new Vector3(0, 0, (-90*facerot)-90*currentrot+curve.Evaluate((Time.time-rot_t0)/animtime)*rotdeg*currentrot);
        } else {
            transform.localEulerAngles = new Vector3(0, 0, (-90*facerot));
        }
        // After animtime the turn ends, and later frames hold the exact -90·facerot angle.
        if (Time.time - rot_t0 >= animtime && currentrot != 0){
            currentrot = 0;
        }
    }

    public int GetFaceRot(){
        return facerot;
    }
    
}
