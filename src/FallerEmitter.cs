/*
 * Spawns waves of fallers once a game starts, with speed, spacing, count and setup pause taken
 * from inspector values chosen by mode and difficulty. PingStart picks those values and the
 * high-score key passed to Catcher. Update then waits tStartDelay before starting the music and
 * switching to emitting. Every activetdelay seconds, Emit drops up to activeblocks fallers into
 * distinct random slots, and PingEnd stops both emission and music.
 */
using UnityEngine;

public class FallerEmitter : MonoBehaviour {
    public float speed;
    public float fallers_per_side;
    public float num_sides;
    public float emitZ;
    public float hardwaveemitZ;
    public float hardwavepauset;
    public bool stopped; //debug
    public Catcher target;
    public float easywavespeed;
    public float medwavespeed;
    public float hardwavespeed;
    public float easyconstspeed;
    public float medconstspeed;
    public float hardconstspeed;
    public float easywavetdelay;
    public float medwavetdelay;
    public float hardwavetdelay;
    public float easyconsttdelay;
    public float medconsttdelay;
    public float hardconsttdelay;
    public int easywaveblocks;
    public int medwaveblocks;
    public int hardwaveblocks;
    public int easyconstblocks;
    public int medconstblocks;
    public int hardconstblocks;

    public AudioSource bgmsrc;
    public AudioClip music;
    private float activetdelay;
    private float activespeed;
    private int activeblocks;
    private float activepauset;
    private float activeemitZ;

    public float tStartDelay;
    private float tStart;
    public Faller FallerPrefab;
    private Faller inst;
    private bool active;
    private bool playing;
    
    private float lastwavet;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (active) {
            Emit();
        } else {
            if (Time.time >= tStart + tStartDelay && playing) {
                // Backdating by one delay makes Emit release the first wave on the next frame
                // instead of after a full delay.
                lastwavet = Time.time - activetdelay;
                bgmsrc.Play();
                active = !active;
            }
        }
	}

    private void Emit(){
        if (Time.time - lastwavet >= activetdelay) {
            int[] waveend = new int[activeblocks];
            bool already = false;
            // Adding the delay, rather than reading Time.time, keeps the wave cadence fixed even
            // when frames arrive late.
            lastwavet += activetdelay;
            for (int j = 0; j < activeblocks; j++) {
                already = false;
                // Random.Range with ints excludes the maximum, so slots run from 0 to sides·fps -
                // 1.
                waveend[j] = Random.Range(0, (int)(num_sides*fallers_per_side));
                for (int k = 0; k < j; k++){
                    // A repeated slot is skipped, not redrawn, so a wave can hold fewer than
                    // activeblocks fallers.
                    if (waveend[k] == waveend[j]){
                        already = true;
                        break;
                    }
                }
                if (!already){
                    inst = Instantiate(FallerPrefab, transform.position, transform.rotation);
                    // The slot splits into column = slot / num_sides and side = slot % num_sides.
                    // With 4 sides, slot 7 is column 1 on side 3.
                    inst.Create(activespeed, stopped, fallers_per_side, (int)(waveend[j]/num_sides), (int)(waveend[j]%num_sides), activeemitZ, activepauset, target, num_sides);
                }
            }
        }
    }

    public void PopRand(){
        inst = Instantiate(FallerPrefab, transform.position, transform.rotation);
        // Spawns one faller with the inspector speed and emitZ and a 1 s setup pause, whatever the
        // difficulty.
        inst.Create(speed, stopped, fallers_per_side, Random.Range(0, (int)fallers_per_side), Random.Range(0,(int)num_sides), emitZ, 1f, target, num_sides);
    }

    public void PingStart(bool wav, int diff, int fps, int sides){
        active = false;
        playing = true;
        fallers_per_side = fps;
        num_sides = sides;
        tStart = Time.time;
        lastwavet = 0;
        // Only hard wave mode overrides the setup pause and emit height. Every other mode keeps a
        // pause of 0 and emitZ.
        activepauset = 0;
        activeemitZ = emitZ;
        if (wav) {
            switch (diff) {
                case 0:
                    activetdelay = easywavetdelay;
                    activespeed = easywavespeed;
                    activeblocks = easywaveblocks;
                    target.GiveString("WaveEasyHS");
                    break;
                case 1:
                    activetdelay = medwavetdelay;
                    activespeed = medwavespeed;
                    activeblocks = medwaveblocks;
                    target.GiveString("WaveMedHS");
                    break;
                case 2:
                    activetdelay = hardwavetdelay;
                    activespeed = hardwavespeed;
                    activeblocks = hardwaveblocks;
                    activepauset = hardwavepauset;
                    activeemitZ =  hardwaveemitZ;
                    target.GiveString("WaveHardHS");
                    break;
                default:
                    print("SOMETHING WENT WRONG, MY BAD - EMITTER NOT WORKING");
                    // An unknown difficulty ends the process at once.
                    QuitSelected();
                    break;
            }
        } else {
            switch (diff) {
                case 0:
                    activetdelay = easyconsttdelay;
                    activespeed = easyconstspeed;
                    activeblocks = easyconstblocks;
                    target.GiveString("ConstEasyHS");
                    break;
                case 1:
                    activetdelay = medconsttdelay;
                    activespeed = medconstspeed;
                    activeblocks = medconstblocks;
                    target.GiveString("ConstMedHS");
                    break;
                case 2:
                    activetdelay = hardconsttdelay;
                    activespeed = hardconstspeed;
                    activeblocks = hardconstblocks;
                    target.GiveString("ConstHardHS");
                    break;
                default:
                    print("SOMETHING WENT WRONG, MY BAD - EMITTER NOT WORKING");
                    QuitSelected();
                    break;
            }
        }
    }

    public void PingEnd(){
        active = false;
        // Clearing playing keeps Update from restarting emission after the start delay.
        playing = false;
        bgmsrc.Stop();
    }

    private void QuitSelected(){
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
}
