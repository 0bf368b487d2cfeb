/*
 * Keeps the current user's pets keyed by petID and updates them from server replies. Added,
 * upgraded and equipped pets are rebuilt with Pet.FromServer and replace any stored pet with the
 * same ID. A removal fires OnPetsUpdate with an empty array, and an upgrade fires both events.
 * ApplyResponse applies changes in a fixed order: add, remove, upgrade, unequip, then equip.
 */
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// The player's pets (BlitzHelper.currentUser.pets: petID → Pet). Server replies come in through
/// ApplyResponse; OnPetsUpdate fires on any change and OnPetUpgraded for an upgrade.
/// </summary>
public static class PetManager
{
	public delegate void PetUpgraded(Pet pet, string source);
	public delegate void PetsUpdated(Pet[] pets, string source);
	public static event PetUpgraded OnPetUpgraded;
	public static event PetsUpdated OnPetsUpdate;

	static Dictionary<int, Pet> Pets
	{
		get
		{
			LocalUser user = BlitzHelper.currentUser;
			if (user == null)
				return null;
			return user.pets;
		}
	}

	public static Pet GetPet(int petID)
	{
		Dictionary<int, Pet> pets = Pets;
		Pet p;
		return pets != null && pets.TryGetValue(petID, out p) ? p : null;
	}

	public static void AddPets(Pet[] added, string source)
	{
		Dictionary<int, Pet> pets = Pets;
		// Past this guard the event fires once for the whole batch, even when every entry was null
		// and the array is empty.
		if (pets == null || added == null || added.Length == 0)
			return;
		List<Pet> list = new List<Pet>();
		foreach (Pet p in added)
		{
			if (p == null)
				continue;
			Pet full = Pet.FromServer(p);
			// Keyed by the rebuilt pet's petID, so a pet already stored is replaced rather than
			// duplicated.
			pets[full.petID] = full;
			list.Add(full);
		}
		if (OnPetsUpdate != null)
			OnPetsUpdate(list.ToArray(), source);
	}

	public static void RemovePet(int petID, string source)
	{
		Dictionary<int, Pet> pets = Pets;
		// An unknown petID removes nothing and fires no event.
		if (pets == null || !pets.Remove(petID))
			return;
		if (OnPetsUpdate != null)
			OnPetsUpdate(new Pet[0], source);
	}

	/// <summary>Replaces the stored pet with the server's copy and reports the upgrade.</summary>
	public static void UpgradePet(Pet upgraded, string source)
	{
		Dictionary<int, Pet> pets = Pets;
		if (pets == null || upgraded == null)
			return;
		Pet full = Pet.FromServer(upgraded);
		pets[full.petID] = full;
		if (OnPetsUpdate != null)
			OnPetsUpdate(new Pet[] { full }, source);
		if (OnPetUpgraded != null)
			OnPetUpgraded(full, source);
	}

	/// <summary>Applies petAdded, petRemoved, petUpgraded, petEquipped and petsUnequipped.</summary>
	public static void ApplyResponse(ServerObj_Response resp, string source)
	{
		// Checked once here, so the later direct Pets write cannot hit a null dictionary.
		if (resp == null || Pets == null)
			return;
		if (resp.petAdded != null)
			AddPets(resp.petAdded, source);
		if (resp.petRemoved != null)
			RemovePet(resp.petRemoved.petID, source);
		if (resp.petUpgraded != null)
			UpgradePet(resp.petUpgraded, source);
		if (resp.petsUnequipped != null)
			foreach (PetUnequippedObj u in resp.petsUnequipped)
			{
				// Unequipping only clears unitID on the stored pet and fires no event of its own.
				Pet p = u != null ? GetPet(u.petID) : null;
				if (p != null)
					p.unitID = 0;
			}
		if (resp.petEquipped != null)
		{
			Pet full = Pet.FromServer(resp.petEquipped);
			// Runs after unequipping, so a pet that is both unequipped and re-equipped in one
			// reply ends up equipped.
			Pets[full.petID] = full;
			if (OnPetsUpdate != null)
				OnPetsUpdate(new Pet[] { full }, source);
		}
	}
}
