/*
 * A TextView subclass that adds nothing to the text setting and fading it inherits.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace RopeSwinger.UI.HighScoreText
{
    public class HighScoreTextView : TextView
    {

    }
}
