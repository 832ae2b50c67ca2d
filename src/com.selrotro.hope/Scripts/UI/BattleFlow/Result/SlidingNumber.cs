// A number on a Text that slides from the value it shows to a new target over a short time.
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Result
{
    /// <summary>
    /// Awake looks up the Text, so it must be on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class SlidingNumber : MonoBehaviour
    {
        [SerializeField] private float duration = 1f;

        private Text text;
        private long startNumber;
        private long currentNumber;
        private long targetNumber;
        private float elapsed;

        private void Awake()
        {
            text = GetComponent<Text>();
            // Shows 0 until a first target is set.
            text.text = currentNumber.ToString();
        }

        public void SetTargetNumber(long number)
        {
            // Starting from the shown value lets a new target interrupt a slide midway without a
            // jump.
            startNumber = currentNumber;
            targetNumber = number;
            elapsed = 0f;
        }

        private void Update()
        {
            if (currentNumber == targetNumber)
            {
                return;
            }

            elapsed += Time.deltaTime;
            // A duration of zero or less jumps straight to the target.
            float progress = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            // Linear and truncated toward zero. For example, sliding from 0 to 100 over 1 s shows
            // 50 after 0.5 s. At progress 1 the value equals the target, which stops further
            // updates.
            currentNumber = startNumber + (long)((targetNumber - startNumber) * (double)progress);
            text.text = currentNumber.ToString();
        }
    }
}
