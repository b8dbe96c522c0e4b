/*
 * Fades a full-screen GUITexture to clear while sceneStarting is set, then runs the optional
 * _callback and deactivates its own game object. Each step lerps the color a fraction fadeSpeed
 * times the frame time toward the target, so the fade slows as it nears it. EndScene takes one
 * such step toward black per call.
 */
using UnityEngine;

namespace RennoTro
{
    public class SceneFadeInOut : MonoBehaviour
    {
        public float fadeSpeed = 1.5f;

        public System.Action _callback;
        
        private GUITexture _guiTexture;

        public bool sceneStarting;


        private void Awake()
        {
            _guiTexture = transform.GetComponent<GUITexture>();
            _guiTexture.pixelInset = new Rect(0f, 0f, Screen.width, Screen.height);
        }


        private void Update()
        {
            if (sceneStarting)
            {
                StartScene();
            }
        }


        private void FadeToClear()
        {
            _guiTexture.color = Color.Lerp(_guiTexture.color, Color.clear, fadeSpeed * Time.deltaTime);
        }


        private void FadeToBlack()
        {
            _guiTexture.color = Color.Lerp(_guiTexture.color, Color.black, fadeSpeed * Time.deltaTime);
        }


        private void StartScene()
        {
            FadeToClear();

            // Lerp never quite reaches clear, so the fade ends once alpha reaches 0.05 or less; at
            // fadeSpeed 1.5 and 60 fps each frame removes 2.5% of the remaining alpha.
            if (_guiTexture.color.a <= 0.05f)
            {
                _guiTexture.color = Color.clear;
                _guiTexture.enabled = false;
                sceneStarting = false;

				if(null != _callback)
				{
					_callback();
				}

                this.gameObject.SetActive(false);
                
            }
        }


        public void EndScene()
        {
            _guiTexture.enabled = true;

            FadeToBlack();

            if (_guiTexture.color.a >= 0.95f)
            {
            }
        }

        
    }
}
