/*
 * Emotions a speaker can show during dialog. Normal is declared first, so it has value 0 and is
 * what an unset EmotionType field holds. Every other member takes the next integer in declaration
 * order, so inserting a member shifts the values of all later members.
 */
namespace Assets.Scripts.System.Application
{
	public enum EmotionType
	{
		Normal,
		OK,
		Delight,
		Dreaming,
		Joy,
		Smile,
		Disgust,
		Thoughtfulness,
		DreamyThoughtfulness,
		Surprise,
		Shock,
		Sarcasm,
		Confusion,
		Bethink,
		Affection,
		Welcome,
		Fatigue,
		Scare,
		Consent,
		Disagreement,
		Ignorance,
		Anger,
		Determination,
		Cunning,
		Doubt,
		Insight,
		Embarrassment,
		Fear,
		Complacency,
		Disturbance,
		Sympathy,
		Disappointment,
		Guilt,
		Confidence,
		Thanks,
		Pride,
		InsultingIndignation,
		SlightOffense,
		Interest,
		Sadness,
		Teaching,
		Humor,
		Fatness,
		Preoccupation,
		Satisfaction,
		Indignation
	}
}
