/*
 * A single falling block. It is placed beside one side of the base, waits setuptime, then moves
 * along its local z each frame until Catcher reports a landing. FallerEmitter or FallerTester
 * instantiate it and call Create at once. Unity runs Start afterwards, before the first Update, so
 * the scaling and GetStartPos in Start use the values Create set. Once landed it is parented to
 * the base, Catcher sets its rownum and side, and BaseCube can lower it with BumpDown.
 */
using UnityEngine;

public class Faller : MonoBehaviour {
    public float speed;
    public bool falling;
    public float fallers_per_side;
    public int colnum; //used for pos calcs
    public int side; //used for base cube pos calcs
    public float startpos;
    public Vector2 Vert0; //top right vertex, used in start calculations
    public float setuptime;
    public float setupt0;
    public float num_sides;

    public Catcher target;
    public float rownum;
    private bool active;

	// Use this for initialization
	void Start () {
        if (fallers_per_side != 0){
            // Scales to 1/fps. A zero count would divide by zero, so scaling is skipped then.
            transform.localScale = new Vector3(1/fallers_per_side,1/fallers_per_side,1/fallers_per_side);
        }
        GetStartPos();
        // -1 marks a block that hasn't landed, and Catcher sets the real row later.
        rownum = -1;
        falling = false;
    }
	
	// Update is called once per frame
	void Update () {
		if (falling){
            Fall();
            CheckCatch();
        } else if (active){
            // Setup timing starts in Create, so a setuptime of 0 lets the block fall from the next
            // frame.
            if (Time.time - setupt0 >= setuptime){
                falling = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)){
            Destroy(transform.gameObject);
        }
        if (!target.active){
            // Every block in flight or landed is removed as soon as Catcher stops being active.
            Destroy(transform.gameObject);
        }
    }

    private void Fall(){
        transform.Translate(0, 0, speed*Time.deltaTime);
    }

    public void Create(float spd, bool stop, float fallers, int col, int s, float start, float setup, Catcher t, float sides){
        speed = spd;
        active = true;
        falling = false;
        fallers_per_side = fallers;
        colnum = col;
        side = s;
        startpos = start;
        setuptime = setup;
        setupt0 = Time.time;
        target = t; //handy for catching onto groundplane
        num_sides = sides;
    }

    public void GetStaticPos(){
        if (side == 0){
            // Four-sided layout: column centres sit at -1 + (2·colnum+1)/fps, which is -0.75,
            // -0.25, 0.25 and 0.75 for fps 4. The row sits 1/fps beyond the face edge at ±1. Any
            // side other than 0, 1 or 2 takes the last branch.
            transform.localPosition = new Vector3(-1 + ((1/fallers_per_side)*(2*colnum+1)), 1+(1/fallers_per_side),transform.localPosition.z);
        } else if (side == 1) {
            transform.localPosition = new Vector3(1+(1/fallers_per_side), 1 - ((1/fallers_per_side)*(2*colnum+1)),transform.localPosition.z);
        } else if (side == 2){
            transform.localPosition = new Vector3(-1 + ((1/fallers_per_side)*(2*colnum+1)), -(1+(1/fallers_per_side)),transform.localPosition.z);
        } else {
            transform.localPosition = new Vector3(-(1+(1/fallers_per_side)), 1 - ((1/fallers_per_side)*(2*colnum+1)),transform.localPosition.z);
        }
    }

    private void CheckCatch(){
        if(target.HasLanded(side, colnum, transform.position.z, transform)){
            // Clearing both flags stops Update from moving the block or checking it again.
            active = false;
            falling = false;
        }
    }

    public void SetRowNum(int num){
        rownum = num;
    }

    public void BumpDown(){
        rownum--;
        // Moves 2·(1/fps) along local z, which is one level of Catcher's spacing (boxsize 2/fps),
        // in the same direction the block fell.
        transform.Translate(0,0,2.0f*transform.localScale.z);
    }
    public void GetStartPos(){
        float sinside = Mathf.Sin(side*2*Mathf.PI/num_sides);
        float cosside = Mathf.Cos(side*2*Mathf.PI/num_sides);
        float sinsidein1 = Mathf.Sin((side+1)*2*Mathf.PI/num_sides);
        float cossidein1 = Mathf.Cos((side+1)*2*Mathf.PI/num_sides);
        Vector2 Vert0Rot = new Vector2((Vert0.x*cosside)+(Vert0.y*sinside), (-Vert0.x*sinside)+(Vert0.y*cosside));
        Vector2 Vert0Rot_1 = new Vector2((Vert0.x*cossidein1)+(Vert0.y*sinsidein1), (-Vert0.x*sinsidein1)+(Vert0.y*cossidein1));
        Vector2 newpos;
        // The two vertices are Vert0 rotated by the angles of this side and the next. Lerping at
        // (colnum + 0.5)/fps picks the column's centre, for example 0.375 for column 1 of 4. The
        // result is then shifted by 1/fps along the sin and cos of the side's angle.
        newpos.x = Mathf.Lerp(Vert0Rot.x, Vert0Rot_1.x, (colnum/fallers_per_side)+(1f/(2f*fallers_per_side))) + (sinside/fallers_per_side);
        newpos.y = Mathf.Lerp(Vert0Rot.y, Vert0Rot_1.y, (colnum/fallers_per_side)+(1f/(2f*fallers_per_side))) + (cosside/fallers_per_side);
        transform.position = new Vector3(newpos.x, newpos.y, startpos);
    }
}
