/*
 * Empty edit-mode component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace SolreTec.Plinko.Generator
{
	[ExecuteInEditMode]
	public class NailsGeneratorRectangle : MonoBehaviour
	{ }
}
