/*
 * Seeds PlayerPrefs with default settings and zeroed high scores on a first run, detected by the
 * absence of the ChosenColor key.
 */
using UnityEngine;

public class TextReader : MonoBehaviour
{
    public ColorSwap camsc;
    public BaseCube basesc;
    public Menu menusc;

    private string[] str;

    // Start is called before the first frame update
    void Start()
    {
        // Only ChosenColor is checked, so when it exists the other keys are left as they are.
        if (! PlayerPrefs.HasKey("ChosenColor")) {
            Default();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Save()
    {
        PlayerPrefs.Save();
    }

    public void Default()
    {
        PlayerPrefs.SetInt("ChosenColor", 0);
        // Matches the 0.6 fallback Menu.Start uses for a missing volume key.
        PlayerPrefs.SetFloat("MusicVolume", 0.6f);
        PlayerPrefs.SetFloat("SFXVolume", 0.6f);
        PlayerPrefs.SetInt("WaveEasyHS", 0);
        PlayerPrefs.SetInt("WaveMedHS", 0);
        PlayerPrefs.SetInt("WaveHardHS", 0);
        PlayerPrefs.SetInt("ConstEasyHS", 0);
        PlayerPrefs.SetInt("ConstMedHS", 0);
        PlayerPrefs.SetInt("ConstHardHS", 0);
    }
}
