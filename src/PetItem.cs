/*
 * Pairs a Pet with an image name that no shown member reads.
 */
using UnityEngine;
using UI.IntVar;

public class PetItem
{
	public Pet m_Pet;
	
	private string m_Img;

	public PetItem( Pet aPet, string img )
	{
		m_Pet = aPet;
		m_Img = img;
	}
}
