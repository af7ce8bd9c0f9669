/*
 * Appends two hops to a sequence: each moves the target 30 up and then back down, in 0.15 s steps,
 * 0.6 s in all.
 */
using UnityEngine;
using DG.Tweening;

public static class SequenceEx
{
    public static Sequence JumpTwice(this Sequence seq, RectTransform target) {
        for (var i = 0; i < 2; i++) {
            seq.Append(target.DOLocalMoveY(30f, 0.15f).SetRelative(true));
            seq.Append(target.DOLocalMoveY(-30f, 0.15f).SetRelative(true));
        }
        return seq;
    }
}
