/*
 * A TextView subclass that adds nothing to its inherited text and fade behaviour.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace RopeSwinger.UI
{
    public class ScoreTextView : TextView
    {

    }
}
