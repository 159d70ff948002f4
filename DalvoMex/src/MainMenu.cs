/*
 * Menu item that tints itself red while the pointer is over it and white when the pointer leaves;
 * its four handlers each either quit the application or open an external page, depending on the
 * shared isQuit flag.
 */
using System;
using UnityEngine;

[Serializable]
public partial class MainMenu : MonoBehaviour
    {
        public MainMenu() { }

        public virtual void OnMouseEnter()
        {
            // Reading the material property gives this renderer its own material instance, so only
            // this object turns red.
            this.GetComponent<Renderer>().material.color = Color.red;
        }

        public virtual void OnMouseExit()
        {
            // Sets plain white rather than restoring whatever colour the object had before the
            // hover.
            this.GetComponent<Renderer>().material.color = Color.white;
        }

        public virtual void AndroidFacebook()
        {
            // When isQuit is true the object acts as a quit button and the page is never opened;
            // each handler below repeats this check.
            if (isQuit)
                Application.Quit();
            else
                Application.OpenURL("https://www.facebook.com/SampleStudioPage/");
        }

        public virtual void AndroidPlayStore()
        {
            if (isQuit)
                Application.Quit();
            else
                Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
        }

        public virtual void AndroidYoutube()
        {
            if (isQuit)
                Application.Quit();
            else
                Application.OpenURL("https://www.youtube.com/channel/SAMPLE_CHANNEL_ID");
        }

        /// <summary>
        /// Same pattern, but it opens a store listing for a single app.
        /// </summary>
        public virtual void AndroidMultiplayer()
        {
            if (isQuit)
                Application.Quit();
            else
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sampleapp");
        }

        public virtual void Main()
        {
        }
    }
