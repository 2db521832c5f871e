/*
 * Maps each sound effect enum value to its Resources path by position; R_MAX equals the entry
 * count and sizes SoundManager's list of sources.
 */
using UnityEngine;

public class SoundHeader
{
    public enum eMusicType {
        MUSIC_BUTTON = 0,
        MUSIC_BUTTON_SINGLE = 1,
        MUSIC_BUTTON_DOUBLE = 2,
        R_MAX,
    }

    private  static string[] eMusicArr = new string[] {
        "Sounds/button",
        "Sounds/Button_single",
        "Sounds/Button_double",
    };

    public static string getURI(eMusicType type)
    {
        return eMusicArr[(int)type];
    }
}
