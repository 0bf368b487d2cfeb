using UnityEngine;
using UnityEngine.UI;
using Core;
public class TeamPanelSkill : MonoBehaviour {
    public Image icon;
    public Text displayName;
    public Text description;

    public void Setup(Skill skill) {

		// The sprite arrives through a callback, possibly after this object has been destroyed.
		ABM abm = Singleton<ABM>.Instance;
        abm.GetSpriteAsync(skill.img, (Sprite sprite) => {
			#pragma warning disable
			// Unity's overloaded != treats a destroyed component as null, so the icon is not
			// written after teardown.
			if (icon != null && sprite != null) { // Unity's of null != implicit cast to System.Object, why can't they just have a IsUnityNull() method?
			#pragma warning restore
            	icon.sprite = sprite;
			}
        });

        displayName.text = skill.localizedDisplayName;
        description.text = skill.localizedDescription;
    }

    void Start() {

    }

    void Update() {

    }
}
