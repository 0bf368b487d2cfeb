// Stand-in for the Kender uGUI ComboBox plug-in (Kender.uGUI): the component type the dev start screen holds.
using UnityEngine;

namespace Kender.uGUI {
	public class ComboBox : MonoBehaviour {
	}
}
