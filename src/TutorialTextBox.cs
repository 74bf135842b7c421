/*
 * Tutorial popup that uses TutorialPopup's behaviour unchanged.
 */
using UnityEngine;

public class TutorialTextBox : TutorialPopup
{
}
