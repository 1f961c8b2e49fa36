/*
 * Shows and hides its own GameObject as the component opens and closes, rather than a child group
 * as the other panels do.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public class PythonComponent : ConsoleComponent
    {
        protected override void OnOpen()
        {
            base.OnOpen();
            gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            gameObject.SetActive(false);
        }
    }
}
