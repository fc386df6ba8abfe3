/*
 * Simulates a vehicle's speed, throttle blend and gear from keyboard keys or on-screen buttons,
 * and feeds the resulting engine RPM to an engine sound system. Each frame, Update reads the
 * clutch, accelerate and brake input and adjusts m_fSpeed and m_fOffOnBlend. It then clamps both
 * values, turns the RPM needle and calls UpdateEngine. UpdateEngine picks a gear, computes the RPM
 * and copies RPM and blend to engineSoundSystem. Awake must run before Update, because it builds
 * the gearbox that UpdateEngine reads.
 */
using UnityEngine;
using GarviRio.UI;

public class EngineSoundTester : MonoBehaviour {

	public EngineSoundSystem engineSoundSystem;

	public UIRepeatButton accelButton;
	public UIRepeatButton brakeButton;
	public UIRepeatButton clutchButton;

	public GameObject rpmNeedle;

	public float acceleration = 1.0f;
	public float coastDeceleration = 0.2f;
	public float brakingDeceleration = 1.8f;
	public float clutchInAccel = 1.0f;
	public float clutchInFallOff = 1.0f;
	public float maxSpeed = 3;
	
	public bool clutchIn;
	public float m_fSpeed = 0.0f;
	public float m_fOffOnBlend = 0.0f;
	
	public int currentGear;

    public float fSimulatedRPM = 0.0f;

    private GearBox m_gearBox;

	private class Gear {
		public float m_fRatio;
		public int m_uShiftDown; // RPM where to shift down
		public int m_uShiftUp; // RPM where to shift up
	};
	
	private class GearBox {
		public Gear[] m_gear;
		public int m_uCurrentGear;
		public float m_fDiffRatio;
		public float m_fTopSpeed;
		
		public GearBox( int numGears ) {
			m_gear = new Gear[numGears];
		}
		
		public void SetGearParams( int uGearIndex, int uShiftDown, int uShiftUp, float fRatio ) {
			m_gear[uGearIndex] = new Gear();
			m_gear[uGearIndex].m_fRatio = fRatio;
			m_gear[uGearIndex].m_uShiftDown = uShiftDown;
			m_gear[uGearIndex].m_uShiftUp = uShiftUp;
		}
	}
	
	void Awake() {
		m_gearBox = new GearBox( 6 );
		
		m_gearBox.m_uCurrentGear = 0;
		
		clutchIn = false;
		
		m_gearBox.m_fTopSpeed = 2.57f;
		// 0.6425 / 2.57 gives a differential ratio of 0.25, so RPM = speed * gear ratio * 0.25 *
		// 6200.
		m_gearBox.m_fDiffRatio = 0.6425f / m_gearBox.m_fTopSpeed;

		// Gear 0 has ratio 0, and UpdateEngine never selects it because its loop starts at gear 1.
		m_gearBox.SetGearParams( 0, 0, 1800, 0.0f );
		
		float G1_UP_RATIO = 6.0f;
		float G1_DOWN_RATIO = 0.7f;
		
		// Each gear's ratio is the previous one times 0.7, giving 6.0, 4.2, 2.94, 2.058 and 1.4406
		// for gears 1 to 5.
		float G2_UP_RATIO = G1_UP_RATIO * G1_DOWN_RATIO;
		float G2_DOWN_RATIO = G1_DOWN_RATIO;
		
		float G3_UP_RATIO = G2_UP_RATIO * G2_DOWN_RATIO;
		float G3_DOWN_RATIO = G1_DOWN_RATIO;
		
		float G4_UP_RATIO = G3_UP_RATIO * G3_DOWN_RATIO;
		float G4_DOWN_RATIO = G1_DOWN_RATIO;
		
		float G5_UP_RATIO = G4_UP_RATIO * G4_DOWN_RATIO;
		
		m_gearBox.SetGearParams( 1, 1000, 7000, G1_UP_RATIO );
		m_gearBox.SetGearParams( 2, 2000, 7000, G2_UP_RATIO );
		m_gearBox.SetGearParams( 3, 2000, 7000, G3_UP_RATIO );
		m_gearBox.SetGearParams( 4, 2000, 7000, G4_UP_RATIO );
		m_gearBox.SetGearParams( 5, 2000, 100000, G5_UP_RATIO );
	}

	void Start () {
	}
	
	void Update () {
		bool clutch = false;
		if (Input.GetKey(KeyCode.Space) || clutchButton.ButtonHeld) {
			clutch = true;
		}
		
		if (Input.GetKey(KeyCode.UpArrow) || accelButton.ButtonHeld) {
			if (clutch) {
				m_fSpeed += clutchInAccel*Time.deltaTime;
				// With the clutch held, throttle cannot push speed past 0.8: it snaps back to 0.6
				// and the blend restarts at -1, then gains 3*deltaTime just below.
				if (m_fSpeed>0.8f) {
					m_fSpeed = 0.6f;
					m_fOffOnBlend = -1;
				}
			}
			else {
				m_fSpeed += acceleration*Time.deltaTime;
			}
			// The blend moves at 3 units per second toward +1 under throttle and toward -1 under
			// braking, and is clamped to that range after the branches.
			m_fOffOnBlend += 3.0f*Time.deltaTime;
		}
		else if (Input.GetKey(KeyCode.DownArrow) || brakeButton.ButtonHeld) {
			if (clutch) {
				m_fSpeed -= clutchInFallOff*Time.deltaTime;
			}
			else {
				m_fSpeed -= brakingDeceleration*Time.deltaTime;
			}
			m_fOffOnBlend -= 3.0f*Time.deltaTime;
		}
		else {
			if (clutch) {
				m_fSpeed -= clutchInFallOff*Time.deltaTime;
			}
			else {
				m_fSpeed -= coastDeceleration*Time.deltaTime;
			}
			
			// With no pedal input the blend drifts toward 0.1 from either side at 1 unit per
			// second, so it settles jittering around 0.1.
			if (m_fOffOnBlend>0.1f) {
				m_fOffOnBlend -= 1.0f*Time.deltaTime;
			}
			else {
				m_fOffOnBlend += 1.0f*Time.deltaTime;
			}
		}
		
		clutchIn = clutch;
		
		m_fSpeed = Mathf.Clamp(m_fSpeed, 0, maxSpeed);
		m_fOffOnBlend = Mathf.Clamp(m_fOffOnBlend, -1,1);
		
		// The needle uses the RPM from the previous frame, since UpdateEngine runs after this
		// line; 6000 RPM gives -180 degrees.
		rpmNeedle.transform.localEulerAngles = new Vector3(0,0,fSimulatedRPM*-0.03f);
		
		UpdateEngine();
	}
	
	private void UpdateEngine()
    {
        GearBox box = m_gearBox;
        float fSpeed = m_fSpeed;
        float fOffOnBlend = m_fOffOnBlend;
        int numGears = m_gearBox.m_gear.Length;
        int newGear = 1;

        // Example: at speed 1, gear 1 gives 9300 RPM and gear 2 gives 6510, both at or above 5700,
        // so the loop reaches gear 3 at 4557 RPM and stops there.
        for (int i = 1; i < numGears; ++i, ++newGear)
        {
            fSimulatedRPM = Mathf.Abs(fSpeed) * box.m_gear[i].m_fRatio * box.m_fDiffRatio * 6200;
            // A held clutch stops the loop after gear 1. If no gear drops below 5700, newGear ends
            // at 6 and is clamped to 5, while the RPM is gear 5's value.
            if (fSimulatedRPM < 5700 || clutchIn)
                break;
        }

        box.m_uCurrentGear = Mathf.Clamp(newGear, 0, numGears - 1);

        currentGear = box.m_uCurrentGear;

        engineSoundSystem.fSimulatedRPM = fSimulatedRPM;
        engineSoundSystem.m_fOffOnBlend = m_fOffOnBlend;
	}
}
