/*
 * Shows a percentage on a text label, truncated toward zero, so 66.7 becomes "66%".
 */
using UnityEngine;
using TMPro;
using System;

public class Fumetto : MonoBehaviour
{
    public TextMeshProUGUI PercentageLabel;

    public void UpdateText(double percentage)
    {
        this.PercentageLabel.text = $"{Math.Truncate(percentage)}%";
    }
}
