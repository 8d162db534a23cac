/*
 * Plays the alarm of the HoneycombHexGameManager on the main camera when a crystal enters this
 * trigger, if its boundaryType is SpaceAlert and its IsConnectedToTheGround check passes.
 */
using UnityEngine;

namespace Games.HoneycombHex
{
    public class AlertBoundary : MonoBehaviour
    {
        private HoneycombHexGameManager manager;
        private float resetTimer;

        private void Start()
        {
            GetComponent<Collider2D>().enabled = true;
        }

        private void Awake()
        {
            manager = Camera.main.GetComponent<HoneycombHexGameManager>();
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (Time.time > resetTimer)
            {
                var crystal = collider.gameObject.GetComponent<Crystal>();
                if (crystal.boundaryType == GameSetting.SpaceAlert && crystal.IsConnectedToTheGround())
                {
                    manager.PlayAlarmSound();
                    // Further entries are ignored until one second has passed.
                    resetTimer = Time.time + 1.0f;
                }
            }
        }
    }
}
