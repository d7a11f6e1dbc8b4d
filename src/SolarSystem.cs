/*
 * Spins each planet's parent pivot around its local forward axis every frame, so the planet
 * circles that pivot. Each rate is GlobalSpeed divided by the planet's orbit value, in degrees per
 * second: an orbit value of 2 with a speed of 90 gives 45.
 */
using UnityEngine;
public class SolarSystem : MonoBehaviour {

	[SerializeField]
	Transform Sun;

	[SerializeField]
	float MercuryOrbit;
	[SerializeField]
	Transform Mercury;

	[SerializeField]
	float VenusOrbit;
	[SerializeField]
	Transform Venus;

	[SerializeField]
	float EarthOrbit;
	[SerializeField]
	Transform Earth;

	[SerializeField]
	float MoonOrbit;
	[SerializeField]
	Transform Moon;

	[SerializeField]
	float MarsOrbit;
	[SerializeField]
	Transform Mars;

	[SerializeField]
	float JupiterOrbit;
	[SerializeField]
	Transform Jupiter;

	[SerializeField]
	float SaturnOrbit;
	[SerializeField]
	Transform Saturn;

	[SerializeField]
	float uranusOrbit;
	[SerializeField]
	Transform Uranus;

	[SerializeField]
	float NeptuneOrbit;
	[SerializeField]
	Transform Neptune;

	/// <summary>
	/// Scales every orbit rate together; zero halts all motion.
	/// </summary>
	[SerializeField]
	float GlobalSpeed;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// An orbit value of zero makes the rate infinite.
		Mercury.parent.Rotate(Vector3.forward *(1/MercuryOrbit)* Time.deltaTime*GlobalSpeed);
		Venus.parent.Rotate(Vector3.forward *(1/VenusOrbit)* Time.deltaTime*GlobalSpeed);

		Earth.parent.Rotate(Vector3.forward *(1/EarthOrbit)* Time.deltaTime*GlobalSpeed);
		Mars.parent.Rotate(Vector3.forward *(1/MarsOrbit)* Time.deltaTime*GlobalSpeed);

		Moon.parent.Rotate(Vector3.forward *(1/MoonOrbit)* Time.deltaTime * GlobalSpeed);
		Jupiter.parent.Rotate(Vector3.forward *(1/JupiterOrbit)* Time.deltaTime *GlobalSpeed);
		Saturn.parent.Rotate(Vector3.forward *(1/SaturnOrbit)* Time.deltaTime*GlobalSpeed);
		// Keeps the Moon facing the Sun, using Vector3.left as the up hint.
		Moon.LookAt (Sun, Vector3.left);
		
		Uranus.parent.Rotate(Vector3.forward *(1/uranusOrbit)* Time.deltaTime*GlobalSpeed);
		Neptune.parent.Rotate(Vector3.forward *(1/NeptuneOrbit)* Time.deltaTime*GlobalSpeed);
	}
}
