namespace SmoothValue.Internal
{
    /// <summary>
    /// A value that moves toward a target with limited acceleration and speed. currentVelocity
    /// holds the current rate of change, per second.
    /// </summary>
    public abstract class SmoothValueBase<T, TVelocity>
    {
        public float accelerationSpeed = 1f;
        public float maxSpeed = 1f;
        public float deaccelerateSpeed = 1f;

        protected T currentValue;
        protected TVelocity currentVelocity;

        //constructor
        protected SmoothValueBase()
        {
        }

        protected SmoothValueBase(T startValue)
        {
            currentValue = startValue;
        }

        protected SmoothValueBase(T startValue, float accelerationSpeed, float maxSpeed, float deaccelerateSpeed)
            : this(startValue)
        {
            this.accelerationSpeed = accelerationSpeed;
            this.maxSpeed = maxSpeed;
            this.deaccelerateSpeed = deaccelerateSpeed;
        }

        //public methods
        public T GetCurrentValue()
        {
            return currentValue;
        }

        public void SetCurrentValue(T value)
        {
            currentValue = value;
        }

        public virtual TVelocity GetCurrentVelocity()
        {
            return currentVelocity;
        }

        public void SetCurrentVelocity(TVelocity velocity)
        {
            currentVelocity = velocity;
        }

        /// <summary>
        /// Jumps to startValue and stops.
        /// </summary>
        public virtual void Reset(T startValue)
        {
            currentValue = startValue;
            currentVelocity = default(TVelocity);
        }

        public abstract T MoveToTarget(T targetValue, float deltaTime);
    }
}
