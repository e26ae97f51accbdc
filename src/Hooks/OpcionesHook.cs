/*
 * Options panel that toggles the profile picture, sound and language stored in DiskData.Instance,
 * and keeps each button's colour, label or interactable state in step. Start paints the controls
 * from the stored values. Every change sets a flag, and OnDisable writes to disk once if anything
 * changed, so several toggles in one visit cost a single save.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Hooks
{
    public class OpcionesHook : MonoBehaviour
    {
        public Button imagenPerfilBtn;
        public Text tImagePerfil;
        public Button sonidoBtn;
        public Text tSonido;
        public Button[] botonPorIdioma;

        /// <summary>
        /// Set by any change and cleared after saving in OnDisable.
        /// </summary>
        bool cambioEfectuado;

        private void Start()
        {
            LogicaBotonImagenPerfil();
            LogicaBotonIdioma();
            LogicaCambiarSonido();
        }

        public void CambiarMostrarImagenPerfil()
        {
            DiskData.Instance.mostrarImagenPerfil = !DiskData.Instance.mostrarImagenPerfil;
            LogicaBotonImagenPerfil();
            cambioEfectuado = true;
            Interfaz.ins.PlayButtonSound();
        }

        void LogicaBotonImagenPerfil()
        {
            if(DiskData.Instance.mostrarImagenPerfil)
            {
                imagenPerfilBtn.GetComponent<Image>().color = Color.green;
                tImagePerfil.text = Lang.Tradu("Activado");
            }
            else
            {
                imagenPerfilBtn.GetComponent<Image>().color = Color.red;
                tImagePerfil.text = Lang.Tradu("Desactivado");
            }
        }

        public void CambiarIdioma(int nuevoIdioma)
        {
            DiskData.Instance.langIndex = nuevoIdioma;
            LogicaBotonIdioma();
            cambioEfectuado = true;
            Interfaz.ins.PlayButtonSound();
        }

        /// <summary>
        /// Every language button is enabled, then the current one is disabled so it reads as
        /// selected; langIndex must be a valid index into botonPorIdioma.
        /// </summary>
        void LogicaBotonIdioma()
        {
            foreach (var boton in botonPorIdioma)
            {
                boton.interactable = true;
            }
            botonPorIdioma[DiskData.Instance.langIndex].interactable = false;
        }

        public void CambiarSonido()
        {
            DiskData.Instance.sonido = !DiskData.Instance.sonido;
            cambioEfectuado = true;
            LogicaCambiarSonido();
            Interfaz.ins.PlayButtonSound();
        }

        void LogicaCambiarSonido()
        {
            if(DiskData.Instance.sonido)
            {
                sonidoBtn.GetComponent<Image>().color = Color.green;
                tSonido.text = Lang.Tradu("Activado");
            }
            else
            {
                sonidoBtn.GetComponent<Image>().color = Color.red;
                tSonido.text = Lang.Tradu("Desactivado");
            }
        }

        /// <summary>
        /// Saving happens when the panel is disabled; if nothing changed, nothing is written.
        /// </summary>
        private void OnDisable()
        {
            if(cambioEfectuado)
            {
                DiskData.Instance.SaveToDisk();
                cambioEfectuado = false;
            }
        }
    }
}
