/*
 * Keeps the grid of landed blocks around the base cube, detects landings, clears full rows and
 * keeps score. occupied is indexed by column (side·fps plus position on that side) and by level,
 * and levels holds each column's height, which is its next free level. PingInfo must run first to
 * size both arrays. Faller calls HasLanded every frame while falling, and a landing may trigger
 * CheckFullClear, which tells BaseCube to remove or lower the matching block objects. Update
 * pauses through Menu once any column reaches its top level, and PingStop saves the score to
 * PlayerPrefs under the key set by GiveString.
 */
using UnityEngine;
using UnityEngine.UI;


public class Catcher : MonoBehaviour {
    public bool[,] occupied;
    public int fps;
    public float zbaseland;
    public Transform Base;
    public BaseCube BCScript;
    public Menu Menuscript;
    public bool active;
    public AudioSource audiosrc;
    public AudioClip scoresfx;
    private string hashstr;
    private float sfxvol;
    private float boxsize;
    private int num_sides;
    private int[] levels;
    private int score;

	// Use this for initialization
	void Start () {
        active = false;
    }
	
	// Update is called once per frame
	void Update () {
        if (!active){
            return;
        }
        // Setting active to false makes the pause fire only once per game.
        if (CheckGameOver()){
            Menuscript.PingPause();
            active = false;
        }
    }

    public void PingInfo(int sides, int fallers_per_side, int maxlevel, float vol){
        score = 0;
        active = true;
        num_sides = sides;
        occupied = new bool[sides*fallers_per_side, maxlevel];
        levels = new int[sides*fallers_per_side];
        fps = fallers_per_side;
        // The cube face is two units wide, so fps 4 gives 0.5-unit boxes.
        boxsize = 2.0f/fallers_per_side;
        sfxvol = vol;
        for(int i = 0; i < sides*fallers_per_side; i++){
            for (int j = 0; j < maxlevel; j++){
                occupied[i,j] = false;
            }
            levels[i] = 0;
        }
    }

    public void PingStop(){
        // PlayerPrefs.GetInt returns 0 for a key not yet stored, so the first positive score gets
        // saved.
        if (score > PlayerPrefs.GetInt(hashstr)){
            PlayerPrefs.SetInt(hashstr, score);
        }
        active = false;
    }

    public void GiveString(string str){
        hashstr = str;
    }

    public int GetScore(){
        return score;
    }

    public int GetHS(){
        return PlayerPrefs.GetInt(hashstr);
    }

    public bool HasLanded(int side, int num, float zpos, Transform box){
        // Turns a faller's side into the cube face it now hits by undoing the cube's rotation.
        // Adding 4·num_sides keeps the sum positive when facerot is negative. Example: num_sides
        // 4, side 1, facerot -1 gives (1+1+16)%4 = 2.
        int cubefacing = ((side-BCScript.GetFaceRot())+(4*num_sides))%num_sides;
        // Landing height for the next free level, half a box above the base. With boxsize 0.5 and
        // level 2 it is zbaseland - 1.25.
        // A full column takes no more boxes.
        if (levels[(cubefacing*fps)+num] < occupied.GetLength(1) && zpos > ((-levels[(cubefacing*fps)+num]-0.5f)*boxsize) + zbaseland){
            occupied[(cubefacing*fps)+num, levels[(cubefacing*fps)+num]] = true;
            box.position = new Vector3(box.localPosition.x, box.localPosition.y, ((-levels[(cubefacing*fps)+num]-0.5f)*boxsize) + zbaseland);
            box.parent = Base;
            box.GetComponent<Faller>().SetRowNum(levels[(cubefacing*fps)+num]);
            box.GetComponent<Faller>().side = cubefacing;
            // CheckFullClear runs before the height increment. If it clears the row, it lowers
            // this column's height by one and the increment restores it, so the column keeps its
            // pre-landing height.
            CheckFullClear(levels[(cubefacing*fps)+num]);
            levels[(cubefacing*fps)+num]++;
            return true;
        }
        return false;
    }

    private void PrintLevels(){
        for(int i = 0; i < levels.Length; i++){
            print(levels[i]);
        }
    }

    private bool CheckGameOver(){
        for (int i = 0; i < occupied.GetLength(0); i++){
            if (occupied[i,(occupied.GetLength(1)-1)]){
                return true;
            }
        }
        return false;
    }

    private void CheckFullClear(int level){
        // Returns early unless every column on every side has a block at this level.
        for (int i = 0; i < occupied.GetLength(0); i++){
            if (!occupied[i,level]){
                return;
            }
        }
        score++;
        audiosrc.PlayOneShot(scoresfx, sfxvol);
        //clear level, drop everything above level down
        for (int i = 0; i < occupied.GetLength(0); i++){
            // Instead of clearing the row itself, each column loses its topmost block and its
            // height drops by one. Since the row is full everywhere, this equals shifting
            // everything above down one level, as BaseCube.ClearRow does to the objects.
            for (int j = occupied.GetLength(1)-1; j >=0; j--){
                if (occupied[i,j]){
                    occupied[i,j] = false;
                    levels[i]--;
                    break;
                }
            }
        }
        for (int i = 0; i < num_sides; i++){
            BCScript.ClearRow(i, level);
        }
    }

    private void CheckClear(int side, int level){
        for (int i = 0; i < fps; i++){
            // Same clear, limited to the fps columns of one side and with no sound.
            if (!occupied[side*fps+i, level]){
                return;
            }
        }
        score++;
        for (int i = 0; i < fps; i++){
            for (int j = occupied.GetLength(1)-1; j >=0; j--){
                if (occupied[side*fps+i,j]){
                    occupied[side*fps+i,j] = false;
                    levels[side*fps+i]--;
                    break;
                }
            }
        }
        BCScript.ClearRow(side, level);
    }

    public void UpdateLevels(){
        bool lvlfound;
        for (int i = 0; i < occupied.GetLength(0); i++){
            lvlfound = false;
            // A column's height is one above its highest occupied level, or 0 when the column is
            // empty.
            for (int j = occupied.GetLength(1)-1; j >= 0; j--){
                if(occupied[i,j]){
                    lvlfound = true;
                    levels[i] = j+1;
                    break;
                }
            }
            if (!lvlfound){
                levels[i] = 0;
            }
        }
    }
}
