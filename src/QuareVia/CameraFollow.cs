/*
 * Each LateUpdate, copies the target's x and y onto this object and keeps its own z.
 */
using UnityEngine;

namespace QuareVia
{
	public class CameraFollow : MonoBehaviour
	{
		public Transform target;

		private void LateUpdate()
		{
			ForceUpdate();
		}

		public void ForceUpdate()
		{
			transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
		}
	}
}
