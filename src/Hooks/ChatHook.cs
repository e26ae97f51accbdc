/*
 * Drives the chat panel. Opening it joins the chat channel once, the input field sends typed text
 * through the client, and each received message becomes an EslabonChat row under content. Messages
 * from muted senders are dropped before a row is made, while the local player's own messages
 * always pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
	public class ChatHook : MonoBehaviour
	{
		public GameObject panel;
		public bool unidoEnCanal;
		public GameObject eslabonChatPrefab;
		public Transform content;
		public Button sendButton;
		public Dictionary<string, string> playersMuteados = new Dictionary<string, string>();

		void Awake()
		{
			unidoEnCanal = false;
		}

		public void AbrirChat()
		{
			Interfaz.ins.AgregarSubPanel(panel);

			if (!unidoEnCanal)
			{
				Interfaz.ins.mClient.UnirseEnChat();
				unidoEnCanal = true;
			}
		}

		public void OnFinishInput(InputField input)
		{
			sendButton.interactable = input.text != string.Empty;
			EnviarMensaje(input);
		}

		public void EnviarMensaje(InputField input)
		{
			if (input.text == string.Empty)
				return;

			Interfaz.ins.mClient.EnviarChatMensaje(input.text);
			input.text = string.Empty;
			sendButton.interactable = false;
			Interfaz.ins.PlayButtonSound();
		}

		public void MostrarMensajeRecibido(string publicID, string playerName, int nivel, string mensaje)
		{
			if (publicID == Interfaz.ins.mClient.LocalPlayer.publicId)  // Mostrar mis propios mensajes
			{
			}
			else if (playersMuteados.ContainsKey(publicID)) // no mostrar los mensajes de personas muteadas
			{
				return;
			}

			// Removes the oldest row once there are more than 25; because Destroy takes effect at
			// the end of the frame, the child count settles at 26.
			if (content.childCount > 25)
				Destroy(content.GetChild(0).gameObject);

			EslabonChat eslabon = Instantiate(eslabonChatPrefab).GetComponent<EslabonChat>();
			eslabon.transform.SetParent(content, false);
			eslabon.MostrarMensaje(publicID, playerName, nivel, mensaje);
		}
	}
}
