// Small working replacement for DOTween: the shortcuts the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.color.a, 0f), v => {
                var color = target.color;
                color.a = v.x;
                target.color = color;
            }, new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.alpha, 0f), v => target.alpha = v.x, new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(() => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.localScale.y, 0f), v => target.localScale = new Vector3(target.localScale.x, v.x, target.localScale.z), new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.localPosition.x, 0f), v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.localPosition.y, 0f), v => target.localPosition = new Vector3(target.localPosition.x, v.x, target.localPosition.z), new Vector3(endValue, 0f), duration);
        }

        /// <summary>
        /// DOTween's DORotate turns the world rotation and also takes a RotateMode, but this stub
        /// writes localEulerAngles, so it acts like DOTween's DOLocalRotate on any child whose
        /// parent is rotated.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) {
            return new Shaker(target, duration, strength, vibrato, randomness, snapping, fadeOut);
        }
    }
}
