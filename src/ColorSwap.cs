/*
 * Drives the camera. It applies a full-screen material chosen by index from everything loaded from
 * Resources, zooms the field of view between two values, and spins the camera at randomly varying
 * speed during play. PingStart starts the zoom out and sets the spin ranges, and PingEnd zooms
 * back in, stops the spin and resets the camera's rotation. ExecuteInEditMode makes these
 * callbacks run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorSwap : MonoBehaviour {
    public Material ColorswapMat;
	public Vector2 RGBDistortion;
    public float inzoom_fov;
    public float outzoom_fov;
    public AnimationCurve ZoomOutCurve;
    public AnimationCurve ZoomInCurve;
    public int ChosenColor;
    public float rotminspeed;
    public float rotmaxspeed;
    public float rotduration;
    public float baserotduration;
    public float idlerotspeed;
    private float prevcolorswaptick;
    private float zoomtime;
    private Camera cam;
    private float zoomt0;
    private bool MovingIn;
    private bool MovingOut;
    private float rotspeed;
    private float prevrotupdate;
    private Object[] ColorList;
	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
        MovingIn = MovingOut = false;
        cam.fieldOfView = inzoom_fov;
        ColorList = Resources.LoadAll("");
        // An index stored under ChosenColor takes precedence, otherwise the first loaded resource
        // is used.
        if (PlayerPrefs.HasKey("ChosenColor")){
            ChosenColor = PlayerPrefs.GetInt("ChosenColor");
        } else {
            ChosenColor = 0;
        }
        rotduration = -1;
        prevcolorswaptick = 0;
	}
	
    

	// Update is called once per frame
	void Update () {
        if (MovingOut){
            if (Time.time < zoomt0 + zoomtime){
                // The curve's output drives a Lerp from inzoom_fov to outzoom_fov. Once zoomtime
                // has passed, the else branch pins the final value.
                cam.fieldOfView = Mathf.Lerp(inzoom_fov,outzoom_fov, ZoomOutCurve.Evaluate((Time.time-zoomt0)/zoomtime));
            } else {
                Camera.main.fieldOfView = outzoom_fov;
                MovingOut = false;
            }
        } if (MovingIn){
            if (Time.time < zoomt0 + zoomtime){
                // Using 1 - curve makes the same Lerp run from outzoom_fov back to inzoom_fov.
                cam.fieldOfView = Mathf.Lerp(inzoom_fov,outzoom_fov, 1-ZoomInCurve.Evaluate((Time.time-zoomt0)/zoomtime));
            } else {
                Camera.main.fieldOfView = inzoom_fov;
                MovingIn = false;
            }
        } if (baserotduration > 0 ){
            transform.Rotate(0, 0, rotspeed * Time.deltaTime);
            if (Time.time - prevrotupdate >= rotduration){
                prevrotupdate = Time.time;
                if (Random.Range(0f,1f) > .5f){
                    rotduration = baserotduration * Random.Range(1f, 1.5f);
                } else {
                    rotduration = baserotduration / Random.Range(1f, 1.5f);
                }
                // Speed is a random magnitude divided by the segment length, with a random sign,
                // so each segment turns between rotminspeed and rotmaxspeed degrees. Example: base
                // 2 and a draw of 1.25 give a duration of 2.5, and a magnitude of 150 gives 60°/s
                // for 2.5 s, which is 150°.
                rotspeed = Random.Range(rotminspeed, rotmaxspeed) * Mathf.Sign(Random.Range(0.0f,1) -.5f)/rotduration;
            }
        }
	}

    private void IdleRotColorswap(){
        // When enough time has passed since the last tick, advances the colour by one and wraps at
        // the end of ColorList.
        if (Time.time - prevcolorswaptick >= 90/((ColorList.Length+1)*idlerotspeed)){
            prevcolorswaptick += 90/(ColorList.Length*idlerotspeed);
            ChosenColor++;
            if (ChosenColor >= ColorList.Length){
            ChosenColor -= ColorList.Length;
            }
        }
    }

    private void CycleMatUp(){
        ChosenColor++;
        // Wraps past the end: with 5 entries, index 4 goes to 0, and CycleMatDown takes 0 to 4.
        if (ChosenColor >= ColorList.Length){
            ChosenColor -= ColorList.Length;
        }
    }

    private void CycleMatDown(){
        ChosenColor--;
        if (ChosenColor < 0){
            ChosenColor += ColorList.Length;
        }
    }


            
    
    //implement shader
    void OnRenderImage(RenderTexture src, RenderTexture dst){
		Graphics.Blit(src, dst, (Material)ColorList[ChosenColor]);
	}

    public void NewMat(Material newmat){
        ColorswapMat = newmat;
    }

    public void PingStart(float ztime, Vector3 rots) {
        zoomtime = ztime;
        zoomt0 = Time.time;
        MovingOut = true;
        MovingIn = false;
        //sets the ranges and duration for rotation
        rotminspeed = rots.x;
        rotmaxspeed = rots.y;
        rotduration = rots.z;
        baserotduration = rotduration;
        // Backdating prevrotupdate by one base duration makes the first speed roll happen when the
        // zoom ends. Until then rotspeed keeps its previous value, which is 0 at first and after
        // PingEnd.
        prevrotupdate = Time.time + zoomtime - baserotduration;
    }

    public void PingEnd(float ztime) {
        zoomtime = ztime;
        zoomt0 = Time.time;
        MovingIn = true;
        MovingOut = false;
        rotminspeed = 0;
        rotmaxspeed = 0;
        rotduration = -1;
        baserotduration = -1;
        rotspeed = 0;
        transform.localEulerAngles = Vector3.zero;
    }
}
