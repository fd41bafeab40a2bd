/*
 * Shows the current level as "level N" and the next level as a bare number; for level 3 it shows
 * "level 3" and "4".
 */
using TMPro;
using UnityEngine;

namespace RopeSwinger.UI
{
    public class LevelProgressText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI currentLevelText;
        [SerializeField] private TextMeshProUGUI nextLevelText;

        public void SetCurrentLevelText(int level)
        {
            currentLevelText.text = "level " + level;
            nextLevelText.text = (level + 1).ToString();
        }
    }
}
