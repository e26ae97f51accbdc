/*
 * One friendly guild table row. SetData plays the Show animation, fills host, seat count and
 * description, and starts a loop that checks the static GremioHook.MiMesaAmistosa every five
 * seconds. While that value is positive the player counts as already seated, so join is hidden,
 * and leave appears only on the row whose ID matches. Join and leave send a FastDirectMessage of
 * the guild-table socket type, and joins carry the table ID in aux.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace HooksSock
{
	public class SockMesaGremio : MonoBehaviour
	{
		Animator anim;
		public Text tAliasAnfitrion;
		public Text tPlayersMesa;
		public Text tDescripcion;
		public Button unirseBtn;
		public Button salirBtn;

		int mesaID;

		public void SetData(int _mesaID, string alias, short currentPlayers, short totalPlayers, string descripcion)
		{
			anim = GetComponent<Animator>();
			anim.SetTrigger("Show");
			mesaID = _mesaID;
			tAliasAnfitrion.text = alias;
			tPlayersMesa.text = currentPlayers + " / " + totalPlayers;
			tDescripcion.text = descripcion;
			unirseBtn.gameObject.SetActive(true);

			StartCoroutine(CheckAvaibleToJoin());
		}

		IEnumerator CheckAvaibleToJoin()
		{
			while (true)
			{
				if (Hooks.GremioHook.MiMesaAmistosa > 0)
				{
					unirseBtn.gameObject.SetActive(false);
					if (Hooks.GremioHook.MiMesaAmistosa == mesaID)
						salirBtn.gameObject.SetActive(true);

				}
				else
				{
					unirseBtn.gameObject.SetActive(true);
				}
				yield return new WaitForSeconds(5f);
			}
		}

		public void UnirseEnMesa()
		{
			unirseBtn.gameObject.SetActive(false);

			FastDirectMessage fastMsg = new FastDirectMessage();
			fastMsg.mType = (byte)Hooks.GremioHook.SubGremiosMesas.Unirse;
			fastMsg.aux = mesaID;
			Interfaz.ins.mClient.GeneralSend((byte)Hooks.GeneralHook.SockTypes.MesaDeGremio, fastMsg);
		}

		public void SalirDeMesa()
		{
			salirBtn.gameObject.SetActive(false);

			FastDirectMessage fastMsg = new FastDirectMessage();
			fastMsg.mType = (byte)Hooks.GremioHook.SubGremiosMesas.Salir;
			Interfaz.ins.mClient.GeneralSend((byte)Hooks.GeneralHook.SockTypes.MesaDeGremio, fastMsg);
		}
	}
}
