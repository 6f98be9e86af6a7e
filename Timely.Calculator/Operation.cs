/*
 * Describes each calculator operator as a precedence, a name and a builder that turns one or two
 * operand expressions into a Linq expression node; the shared static instances are looked up by
 * character. Tardis pops an instance with its operands and calls Apply. For two operands, Apply
 * checks whether a Flux is involved. If so, it converts both sides to ticks as long or double,
 * builds the node, and converts the result back to Flux, or to double for Flux ÷ Flux. Plain
 * numbers go straight to the builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Timely.Calculator
{
    sealed class Operation : ISymbol
    {
        /// <summary>
        /// Each shown instance sets exactly one of these two, through the constructor that also
        /// fixes NumberOfOperands at 2 or 1.
        /// </summary>
        private readonly Func<Expression, Expression, Expression> operation;
        private readonly Func<Expression, Expression> unaryOperation;
        private Operation(int precedence, string name)
        {
            Name = name;
            Precedence = precedence;
        }
        private Operation(int precedence, Func<Expression, Expression> unaryOperation, string name) : this(precedence, name)
        {
            this.unaryOperation = unaryOperation;
            NumberOfOperands = 1;
        }
        private Operation(int precedence, Func<Expression, Expression, Expression> operation, string name) : this(precedence, name)
        {
            this.operation = operation;
            NumberOfOperands = 2;
        }

        public string Name { get; private set; }
        public int NumberOfOperands { get; private set; }
        public int Precedence { get; private set; }

        /// <summary>
        /// The array length must match NumberOfOperands, as EvaluateWhile sizes it; any length
        /// other than 1 or 2 throws NotImplementedException.
        /// </summary>
        public Expression Apply(params Expression[] expressions)
        {
            switch (expressions.Length)
            {
                case 2:
                    return Apply(expressions[0], expressions[1]);
                case 1:
                    return Apply(expressions[0]);
                default:
                    throw new NotImplementedException("Only supports 1 or 2 operands!");
            }
        }
        private Expression Apply(Expression expression)
        {
            return unaryOperation(expression);
        }
        private Expression Apply(Expression left, Expression right)
        {
            var leftType = left.Type;
            var rightType = right.Type;

            var fluxInvolved = Tardis.IsFluxCapacitor(leftType) || Tardis.IsFluxCapacitor(rightType);

            if (fluxInvolved)
            {
                // Ticks are combined as long by default. A double operand makes the whole
                // calculation double, and a plain number added to a Flux then counts as seconds:
                // 1:00 + 30 adds 300,000,000 ticks to 600,000,000, giving 1:30. With no double
                // present, Flux ÷ Flux yields a double ratio (1:00 ÷ 0:30 = 2). Flux ÷ number
                // stays a Flux because the first branch wins.
                var calcType = FluxType;
                var returnType = typeof(Flux);

                if (leftType == CoercionType || rightType == CoercionType)
                {
                    calcType = CoercionType;
                }
                else if (Name == Division.Name)
                {
                    calcType = CoercionType;
                    returnType = CoercionType;
                }
                else if (Name == Multiplication.Name)
                {
                    calcType = CoercionType;
                }

                left = FluxExpressionCoercion(left, Name, rightType, calcType);
                right = FluxExpressionCoercion(right, Name, leftType, calcType);

                var opCall = operation(left, right);

                // Both operands were turned into seconds, so the product is in square seconds;
                // scaling by ticks per second returns it to ticks. For example, 0:02 × 0:03 is 2 ×
                // 3 = 6, then 60,000,000 ticks, or six seconds.
                if (Tardis.IsFluxCapacitor(leftType) && leftType == rightType && Name == Multiplication.Name)
                {
                    opCall = Expression.Multiply(opCall, Expression.Constant(SecondsToTicks));
                }

                return Expression.Convert(opCall, returnType);
            }

            return operation(left, right);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// True only if c is mapped to op; Negation and Modulo have no character, so they never
        /// match.
        /// </summary>
        public static bool IsOp(char c, Operation op)
        {
            return Operations.Where(i => i.Value == op).Any(i => i.Key == c);
        }
        /// <summary>
        /// Prepares one operand for a Flux calculation. A Flux multiplied by a Flux becomes
        /// seconds. Any other Flux, or any operand of × or ÷, is only converted, so a number scales
        /// the ticks: 0:10 × 3 is 30 seconds. A number added to, subtracted from or taken modulo a
        /// Flux is first multiplied by ticks per second, so it counts as seconds. Percentage leaves
        /// a number unchanged.
        /// </summary>
        public static Expression FluxExpressionCoercion(Expression exp, string opName, Type otherType, Type coercionType)
        {
            var expType = exp.Type;
            if (Tardis.IsFluxCapacitor(expType) && expType == otherType && opName == Multiplication.Name
                    && (coercionType == CoercionType || coercionType == FluxType))
            {
                exp = Expression.Convert(exp, coercionType);
                exp = Expression.Divide(exp, Expression.Constant(SecondsToTicks));
            }
            else if (Tardis.IsFluxCapacitor(expType) || opName == Multiplication.Name || opName == Division.Name)
            {
                exp = Expression.Convert(exp, coercionType);
            }
            else if (opName == Addition.Name || opName == Subtraction.Name || opName == Modulo.Name)
            {
                exp = Expression.Multiply(exp, Expression.Constant(SecondsToTicks));
                exp = Expression.Convert(exp, coercionType);
            }

            return exp;
        }

        private static readonly double SecondsToTicks = Convert.ToDouble(TimeSpan.TicksPerSecond);
        private static readonly Type CoercionType = typeof(double);
        private static readonly Type FluxType = typeof(long);

        /// <summary>
        /// Throws InvalidCastException for any character the map lacks; IsDefined checks the same
        /// map.
        /// </summary>
        public static explicit operator Operation(char operation)
        {
            if (!Operations.TryGetValue(operation, out var op))
            {
                throw new InvalidCastException();
            }
            return op;
        }
        public static bool IsDefined(char operation)
        {
            return Operations.ContainsKey(operation);
        }

        public static readonly Operation Addition = new Operation(precedence: 1, Expression.Add, nameof(Addition));
        public static readonly Operation Subtraction = new Operation(precedence: 1, Expression.Subtract, nameof(Subtraction));
        public static readonly Operation Multiplication = new Operation(precedence: 2, Expression.Multiply, nameof(Multiplication));
        public static readonly Operation Division = new Operation(precedence: 2, Expression.Divide, nameof(Division));
        /// <summary>
        /// Negation and Modulo have no entry in the map; Tardis pushes them itself when '-' is
        /// unary or when '%' is followed by an operand.
        /// </summary>
        public static readonly Operation UnaryMinus = new Operation(precedence: 2, Expression.Negate, name: "Negation");
        public static readonly Operation Percentage = new Operation(precedence: 2, PercentageOperation, name: "Percentage");
        public static readonly Operation Modulo = new Operation(precedence: 2, Expression.Modulo, name: "Modulo");

        private static readonly Dictionary<char, Operation> Operations = new Dictionary<char, Operation>()
        {
            { '+', Operation.Addition },
            { '-', Operation.Subtraction },
            { '×', Operation.Multiplication },
            { '*', Operation.Multiplication },
            { '÷', Operation.Division },
            { '/', Operation.Division },
            { '%', Operation.Percentage },
        };

        /// <summary>
        /// Called with the base first and the percentage second. The result is base × percentage /
        /// 100, so 200 and 10 give 20.
        /// </summary>
        private static Expression PercentageOperation(Expression @base, Expression percentage)
        {
            var hundred = Expression.Constant(100d);

            // A Flux base reaches this method through Apply already converted to double ticks. So
            // 1:00 with 10 gives 600,000,000 × 0.1 = 60,000,000 ticks, which Apply turns back into
            // six seconds.
            var containsFlux = percentage.Type == FluxType || @base.Type == FluxType;

            var denominator = Division.Apply(Expression.Convert(percentage, CoercionType), hundred);

            var expr = Multiplication.Apply(Expression.Convert(@base, CoercionType), denominator);

            return containsFlux ? Expression.Convert(expr, FluxType) : expr;
        }
    }
}
