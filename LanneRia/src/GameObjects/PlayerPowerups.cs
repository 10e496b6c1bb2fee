/*
 * Holds the player's unlocked abilities as a struct of flags, with methods to reset them to the
 * starting set, to copy them from another value and to test whether the set is complete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
	public struct PlayerPowerups
	{
		public bool Dash;
		public bool AirDash;
		public bool DashUltra;
		public bool DashLight;
		public bool DashHeavy;
		public bool DashDodge;
		public bool GroundPound;
		public bool DoubleJump;
		public bool WaterWalk;
		public bool WaterBreath;
		public bool Hammer;
		public bool HammerAir;
		public bool HammerCombo;
		public bool Spear;
		public bool SpearRekka;
		public bool DiveKick;
		public bool DiveKickUber;
		public bool Uppercut;
		public bool UpperSmash;
		public bool SecretGrab;
		public bool DemonEyes;

		/// <summary>
		/// Clears every flag and then turns Dash and DashDodge back on, so a reset player still has
		/// those two abilities.
		/// </summary>
		public void Reset()
		{
			Dash = AirDash = GroundPound = DoubleJump = WaterWalk = WaterBreath = Hammer = Spear = false;
			DashUltra = DashDodge = DashLight = DashHeavy = HammerAir = HammerCombo = SpearRekka = DiveKick = DiveKickUber = Uppercut = UpperSmash = SecretGrab = false;
			DemonEyes = false;
			Dash = true;
			DashDodge = true;
		}

		/// <summary>
		/// Copies all 21 flags from powersToCopy into this value. Because this is a struct, it
		/// changes only the copy it is called on.
		/// </summary>
		public void Init(PlayerPowerups powersToCopy)
		{
			Dash = powersToCopy.Dash;
			AirDash = powersToCopy.AirDash;
			GroundPound = powersToCopy.GroundPound;
			DoubleJump = powersToCopy.DoubleJump;
			WaterWalk = powersToCopy.WaterWalk;
			WaterBreath = powersToCopy.WaterBreath;
			Hammer = powersToCopy.Hammer;
			Spear = powersToCopy.Spear;
			DashUltra = powersToCopy.DashUltra;
			DashLight = powersToCopy.DashLight;
			DashHeavy = powersToCopy.DashHeavy;
			DashDodge = powersToCopy.DashDodge;
			DemonEyes = powersToCopy.DemonEyes;
			HammerAir = powersToCopy.HammerAir;
			HammerCombo = powersToCopy.HammerCombo;
			SpearRekka = powersToCopy.SpearRekka;
			DiveKick = powersToCopy.DiveKick;
			DiveKickUber = powersToCopy.DiveKickUber;
			Uppercut = powersToCopy.Uppercut;
			UpperSmash = powersToCopy.UpperSmash;
			SecretGrab = powersToCopy.SecretGrab;
		}

		/// <summary>
		/// Returns false at the first flag that is off and true only when every checked flag is on.
		/// SecretGrab is not among the flags checked, so it has no effect on the result.
		/// </summary>
		public bool HasAllPowerups()
		{
			if (!Dash) return false;
			if (!AirDash) return false;
			if (!DashUltra) return false;
			if (!DashLight) return false;
			if (!DashHeavy) return false;
			if (!DashDodge) return false;
			if (!GroundPound) return false;
			if (!DoubleJump) return false;
			if (!WaterWalk) return false;
			if (!WaterBreath) return false;
			if (!Hammer) return false;
			if (!HammerAir) return false;
			if (!HammerCombo) return false;
			if (!Spear) return false;
			if (!SpearRekka) return false;
			if (!DiveKick) return false;
			if (!DiveKickUber) return false;
			if (!Uppercut) return false;
			if (!UpperSmash) return false;
			if (!DemonEyes) return false;
			return true;
		}

	}
}
