/*
 * Lists the game's endings; AllowNewOp is true only once every one of them has its End key saved
 * as 1.
 */
using System;
using UnityEngine;

public class Ends
{
    public enum EndType
    {
        SLIME_TUYOI,
        SLIME_POISON,
        SWORD_TATE,
        NISE_SEIKEN,
        WAKARERO,
        ROLICON,
        NORMAL,
        HITOJICHI,
        TAKERU_YES,
        KEKKON,
        WAIBAN_MAKERU,
        NIGERU,
    }

    public bool AllowNewOp() {
        foreach (EndType endType in Enum.GetValues(typeof(EndType))) {
            if (PlayerPrefs.GetInt("End" + endType, 0) != 1) {
                return false;
            }
        }
        return true;
    }
}
