/*
 * Gives other scripts the popup's OK button object through a public field.
 */
using UnityEngine;

public class PopUpWindow : MonoBehaviour {

    public GameObject OkButton;
}
