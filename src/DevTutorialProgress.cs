/*
 * Lets a tester read and overwrite the saved intro-tutorial progress. Start fills the input field
 * from IntroTutorialManager. Each finished edit clamps the number to zero or more, writes it to
 * PlayerPrefs under the tutorial progress key and writes the clamped value back into the field.
 * OpenDevPanel shows the panel only when the yes/no popup is answered yes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevTutorialProgress : MonoBehaviour
{
    [SerializeField]
    private InputField m_DevProgressInputField;

    [SerializeField]
    private GameObject m_DevPanel;

    public void OpenDevPanel()
    {
        PopupManager.Instance().NewYesNoPopup("Are you dev?",
                                              "Don't lie to me! Do you work at TALDAVIO?",
                                              (value) =>
                                              {
                                                  m_DevPanel.SetActive(value);
                                              });
    }

    void Start()
    {
        m_DevProgressInputField.text = IntroTutorialManager.GetIntroTutorialProgress().ToString();
        m_DevProgressInputField.onEndEdit.AddListener((string value) =>
        {
            // An empty field is treated as progress 0.
            if (value == string.Empty)
                value = "0";

            // Any manual progress edit also switches off the new-user toggle on the
            // DevStartManager found in the scene.
            FindObjectOfType<DevStartManager>().newUserToggle.isOn = false;

            int val = Mathf.Max(0, int.Parse(value));
            PlayerPrefs.SetInt(IntroTutorialManager.TUTORIAL_PROGRESS_KEY, val);
            m_DevProgressInputField.text = val.ToString();
            Debug.Log("Set Tutorial Progress");
        });
    }
}
