/*
 * Rules for comparing bools and numbers on activation, a numeric requirement with start, current
 * and activation values, and object-based saving keyed by SaveID.
 */
namespace DorlaVia.Unlockables
{
	public enum BoolActivationRule{ IsTrue, IsFalse }

    public enum NumberActivationRule{ EqualsTo, GreaterThan, LessThan, GreaterOrEqualsTo, LessOrEqualsTo }

    public interface INumericValueRequirement
    {
	    float CurrentValue { get; }
	    float ActivationValue { get; }
	    float StartValue { get; }

	    void LoadCurrentValueAsStartValue();
    }

    public interface ISaveEnabled
    {
        string	SaveID{ get; }

	    bool SaveToObject( object obj );
	    bool LoadFromObject( object obj );
    }
}
