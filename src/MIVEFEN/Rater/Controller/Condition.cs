/*
 * Compares a game value against a target value, fetching both through delegates each time it is
 * evaluated. CreateEvaluator turns the operator into a cached lambda. Both the constructor and the
 * ComparisonOperator setter rerun it, so IsSatisfied only invokes the current lambda.
 */
using System;

namespace MIVEFEN.Rater.Controller
{

	public interface ICondition
	{
		bool IsSatisfied();
		string GetDebugString();
	}

	public class Condition<T> : ICondition where T : struct,  IComparable<T>
	{
		public Func<T> targetValueGetter;
		public Func<T> gameValueGetter;
		ConditionOperator comparisonOperator;

		Func<bool> conditionEvaluator;

		public Condition(Func<T> targetValueGetter, Func<T> gameValueGetter, ConditionOperator comparisonOperator)
		{
			this.targetValueGetter = targetValueGetter;
			this.gameValueGetter = gameValueGetter;
			this.comparisonOperator = comparisonOperator;

			CreateEvaluator();
		}

		public ConditionOperator ComparisonOperator
		{
			set
			{
				this.comparisonOperator = value;
				CreateEvaluator();
			}
			get
			{
				return this.comparisonOperator;
			}
		}

		void CreateEvaluator()
		{
			switch(comparisonOperator)
			{
				case ConditionOperator.Equal:
					conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) == 0;
					break;
				case ConditionOperator.NotEqual:
					conditionEvaluator = () => !(gameValueGetter().CompareTo(targetValueGetter()) == 0);
					break;
				case ConditionOperator.LessThan:
					// These strict cases match CompareTo results of exactly -1 or 1, while the <=
					// and >= cases accept any sign.
					conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) == -1;
					break;
				case ConditionOperator.LEqualThan:
					conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) <= 0;
					break;
				case ConditionOperator.GreaterThan:
					conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) == 1;
					break;
				case ConditionOperator.GEqualThan:
					// This is the operator SetCondition uses by default. Example: a game counter
					// of 7 against a target of 5 gives a positive CompareTo, so the condition
					// holds.
					conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) >= 0;
					break;
			}
		}

		#region Public methods

		public bool IsSatisfied()
		{
			return conditionEvaluator();
		}

		public string GetDebugString()
		{
			// Calls both getters and then IsSatisfied, so each getter runs twice per call.
			return $"{(gameValueGetter == null ? "null" : gameValueGetter().ToString())} [{comparisonOperator}] {(targetValueGetter == null ? "null" : targetValueGetter().ToString())} = {IsSatisfied()}";
		}

		#endregion
	}
}
