/*
 * Plain data holder that maps a flat JSON object of aircraft values onto public fields through
 * Newtonsoft attributes: rotation floats per wing and tail part,
 * `isBalanced…`/`isSame…`/`isAgreed…` flags, and mass, area and length figures. It has no
 * behaviour; keys missing from the JSON leave fields at 0 or false.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ElbeZa
{
    /// <summary>
    /// `[Serializable]` also lets Unity serialize and show these fields.
    /// </summary>
    [System.Serializable]
    public class AircraftParameters
    {
        /// <summary>
        /// Every `JsonProperty` key repeats its field name exactly, so a C# field can be renamed
        /// without changing the JSON, but editing a key string changes the expected JSON.
        /// </summary>
        [JsonProperty("leftWingRotX")]
        public float leftWingRotX;
        [JsonProperty("leftWingRotY")]
        public float leftWingRotY;
        [JsonProperty("leftWingRotZ")]
        public float leftWingRotZ;
        [JsonProperty("rightWingRotX")]
        public float rightWingRotX;
        [JsonProperty("rightWingRotY")]
        public float rightWingRotY;
        [JsonProperty("rightWingRotZ")]
        public float rightWingRotZ;
        /// <summary>
        /// The keys keep the spellings lefthTail and righthTail, and producers must use them as
        /// written.
        /// </summary>
        [JsonProperty("lefthTailRotX")]
        public float lefthTailRotX;
        [JsonProperty("lefthTailRotY")]
        public float lefthTailRotY;
        [JsonProperty("lefthTailRotZ")]
        public float lefthTailRotZ;
        [JsonProperty("righthTailRotX")]
        public float righthTailRotX;
        [JsonProperty("righthTailRotY")]
        public float righthTailRotY;
        [JsonProperty("righthTailRotZ")]
        public float righthTailRotZ;
        [JsonProperty("vTailRotX")]
        public float vTailRotX;
        [JsonProperty("vTailRotY")]
        public float vTailRotY;
        [JsonProperty("vTailRotZ")]
        public float vTailRotZ;
        /// <summary>
        /// Block of boolean flags; each is read from its own key and has no dependency on the
        /// others.
        /// </summary>
        [JsonProperty("isBalanced")]
        public bool isBalanced;
        [JsonProperty("isBalancedPosY_wing")]
        public bool isBalancedPosY_wing;
        [JsonProperty("isBalancedPosZ_wing")]
        public bool isBalancedPosZ_wing;
        [JsonProperty("isBalancedPosX_wing")]
        public bool isBalancedPosX_wing;
        [JsonProperty("isBalancedPosY_hTail")]
        public bool isBalancedPosY_hTail;
        [JsonProperty("isBalancedPosZ_hTail")]
        public bool isBalancedPosZ_hTail;
        [JsonProperty("isBalancedPosX_hTail")]
        public bool isBalancedPosX_hTail;
        [JsonProperty("isSame_wing")]
        public bool isSame_wing;
        [JsonProperty("isSameScale_wing")]
        public bool isSameScale_wing;
        [JsonProperty("isBalancedRotY_wing")]
        public bool isBalancedRotY_wing;
        [JsonProperty("isBalancedRotZ_wing")]
        public bool isBalancedRotZ_wing;
        [JsonProperty("isBalancedRotX_wing")]
        public bool isBalancedRotX_wing;
        [JsonProperty("isSame_hTail")]
        public bool isSame_hTail;
        [JsonProperty("isSameScale_hTail")]
        public bool isSameScale_hTail;
        [JsonProperty("isBalancedRotY_hTail")]
        public bool isBalancedRotY_hTail;
        [JsonProperty("isBalancedRotZ_hTail")]
        public bool isBalancedRotZ_hTail;
        [JsonProperty("isBalancedRotX_hTail")]
        public bool isBalancedRotX_hTail;
        [JsonProperty("isBalancedPosX_vTail")]
        public bool isBalancedPosX_vTail;
        [JsonProperty("isAgreedRotY")]
        public bool isAgreedRotY;
        [JsonProperty("isAgreedRotX")]
        public bool isAgreedRotX;
        /// <summary>
        /// Numeric block; all values are floats except `BodyIndex`.
        /// </summary>
        [JsonProperty("thrustToMass")]
        public float thrustToMass;
        [JsonProperty("power")]
        public float power;
        [JsonProperty("mass")]
        public float mass;
        /// <summary>
        /// `BodyIndex` is an int, while `LeftWingIndex` below is a float.
        /// </summary>
        [JsonProperty("BodyIndex")]
        public int BodyIndex;
        [JsonProperty("rotZ_wing")]
        public float rotZ_wing;
        [JsonProperty("rotZ_tail")]
        public float rotZ_tail;
        [JsonProperty("liftPointDisMCenter_wing")]
        public float liftPointDisMCenter_wing;
        [JsonProperty("capacity_hTail")]
        public float capacity_hTail;
        [JsonProperty("area_h")]
        public float area_h;
        [JsonProperty("liftPointDisMCenter_tail")]
        public float liftPointDisMCenter_tail;
        [JsonProperty("massToArea")]
        public float massToArea;
        [JsonProperty("area_wing")]
        public float area_wing;
        [JsonProperty("aspectRatio")]
        public float aspectRatio;
        /// <summary>
        /// Declared as a float, unlike the int `BodyIndex`.
        /// </summary>
        [JsonProperty("LeftWingIndex")]
        public float LeftWingIndex;
        [JsonProperty("chordLength_wing")]
        public float chordLength_wing;
        [JsonProperty("chordLength_body")]
        public float chordLength_body;
    }
}
