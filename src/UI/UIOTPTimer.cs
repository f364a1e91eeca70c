/*
 * Runs a countdown of Constant.OTPTimer seconds and reports the remaining whole seconds through
 * OnTimerUpdate about once a second. Remaining time is worked out from a stored UTC end time
 * rather than by counting down, so late frames do not add up to drift. Init restarts any countdown
 * already running, and Reset stops it and reports 0.
 */
using System;
using System.Collections;
using UnityEngine;

namespace WOK.UI
{
    public class UIOTPTimer : MonoBehaviour
    {
        public Action<int> OnTimerUpdate; 
        public Action OnTimerComplete;   
        private Coroutine timerCoroutine;
        private DateTime endTime; 
        
        public void Init()
        {
            // Stopping first means a second Init never leaves two coroutines counting at once.
            StopTimer(); 
            endTime = DateTime.UtcNow.AddSeconds(Constant.OTPTimer);
            timerCoroutine = StartCoroutine(StartTimer());
        }

        private IEnumerator StartTimer()
        {
            int remainingSeconds = Constant.OTPTimer;

            while (remainingSeconds > 0)
            {
                yield return new WaitForSeconds(1); 

                // The cast truncates, so 29.7 seconds left is reported as 29. The loop ends at 0
                // or below, and that last value is still reported.
                remainingSeconds = (int)(endTime - DateTime.UtcNow).TotalSeconds;

                OnTimerUpdate?.Invoke(remainingSeconds);
            }
            // Clearing the handle lets StopTimer skip a countdown that has already finished.
            timerCoroutine = null;
        }

        private void StopTimer()
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
        }

        public void Reset()
        {
            StopTimer();
            OnTimerUpdate?.Invoke(0);
        }
    }
}
