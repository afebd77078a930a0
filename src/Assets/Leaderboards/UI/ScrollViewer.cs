using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Leaderboards.UI
{
	/// <summary>
	/// Custom ScrollViewer class that emulates the functionality of the iOS UIScrollView.
	/// </summary>
	public class ScrollViewer
	{
		#region Debugging

		/// <summary>
		/// TAG used for debugging.
		/// </summary>
		private const string DEBUG_TAG = "Assets.Leaderboards.UI.ScrollViewer => ";
		
		#endregion
		
		#region Variables

		/// <summary>
		/// The minimum and maximum callbacks fire only for the vertical axis, and only when
		/// velocity differs from DefaultScrollVelocity.
		/// </summary>
		public Action MinimumOffsetReached;
		public Action MaximumOffsetReached;

		private Vector2 contentsOffset;
		private Vector2 previousPoint;
		private bool mouseIsDown;

		#endregion

        #region Constructors

        /// <summary>
        /// Constructs a new ScrollViewer instance.
        /// </summary>
        public ScrollViewer()
		{
			this.Threshold = 10f;
			this.DefaultScrollVelocity = 0f;
			this.MaximumScrollVelocity = 100f;
			this.UserInputEnabled = true;
			
			// Defaults: horizontal scrolling, a 10-pixel drag threshold, and flings capped at 100
			// pixels per frame.
			this.Mode  = ScrollViewer.ScrollViewerMode.Horizontally;
			this.State = ScrollViewer.ScrollViewerState.Steady;
			
			this.ContentsOffset = Vector2.zero;
			this.Slowing = true;
			previousPoint = Vector2.zero;
		}

        /// <summary>
        /// Constructs a new ScrollViewer instance.
        /// </summary>
        /// <param name="position">The scroll view boundaries.</param>
        /// <param name="size">The Rect size to be scrolled.</param>
        public ScrollViewer(Rect position, Rect size) : this()
		{
			this.BoundingBox = position;
			this.ContentsSize = size;
		}

        #endregion
        #region Properties

        /// <summary>
        /// Helper Rect that will contains the coordinates and size of the scolling area.
        /// </summary>
        public Rect BoundingBox
        {
            get;
            set;
        }

        /// <summary>
        /// Rect with the size of each row in the scoroll viewer.
        /// </summary>
        public Rect ContentsSize
        {
            get;
            set;
        }

        /// <summary>
        /// Flags that the content is deaccelerating after a touch end.
        /// </summary>
        public bool Slowing
        {
            get;
            private set;
        }

        /// <summary>
        /// Enables to process any user inputs.
        /// </summary>
        public bool UserInputEnabled
        {
            get;
            set;
        }

        /// <summary>
		/// Holds the mode of working for the scollview:
        /// (e.g. <see cref="ScrollViewerMode.Horizontally" /> or <see cref="ScrollViewerMode.Vertically" />)
		/// </summary>
        public ScrollViewerMode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps the state of the scrollview;
        /// </summary>
        public ScrollViewerState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the threshold between swipe vs pan touches. The value must be positive only.
        /// </summary>
        public float Threshold
        {
            get;
            set;
        }

        /// <summary>
        /// The defalut velocity for the scrollview.
        /// </summary>
        public float DefaultScrollVelocity
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum velocity for the scrollview.
        /// This to have control how fast the content deaccelerates after a swipe.
        /// </summary>
        public float MaximumScrollVelocity
        {
            get;
            set;
        }

        /// <summary>
        /// The current velocity.
        /// </summary>
        public float ScrollVelocity
        {
            get;
            private set;
        }

        /// <summary>
        /// Helper Vector2 to express the contents offset after scrolling.
        /// </summary>
        public Vector2 ContentsOffset
        {
            get
            {
                return this.contentsOffset;
            }
            set
            {
                this.contentsOffset = value;
            }
        }

        #endregion

        #region Map

        /// <summary>
        /// Maps a point in the screen a clip space coordinate.
        /// </summary>
        /// <param name="point">The point determined by the user touch.</param>
        /// <returns>Returns the mapped point.</returns>
        public Vector2 Map(Vector2 point)
        {
            float m00 = 1.0f;
            float m01 = 0.0f;
            float m10 = 0.0f;
            float m11 = 1.0f;
            float det = m00 * m11 - m01 * m10;

            float inv_det = 1.0f / det;

            float x = this.BoundingBox.x * m00 + this.BoundingBox.y * m10;
            float y = this.BoundingBox.y * m11 + this.BoundingBox.x * m01;

            m00 = m11 * inv_det;
            m01 *= inv_det;
            m10 *= inv_det;
            m11 = m00 * inv_det;

            float npx = (m10 * y - m11 * x) * inv_det;
            float npy = (m01 * x - m00 * y) * inv_det;

            float px = point.x;
            float py = point.y;

            float tx = m00 * px + m10 * py + npx;
            float ty = m01 * px + m11 * py + npy;

            return new Vector2(tx, ty);
        }

        #endregion

        #region Updates

        /// <summary>
        /// Enum holding the input state.
        /// </summary>
        private enum InputState
        {
            None, Began, Moved, Ended
        }

        /// <summary>
        /// Static list, so every ScrollViewer shares the drag deltas; it is cleared on each touch
        /// that begins inside a box.
        /// </summary>
        private static readonly List<float> deltas = new List<float>();

        /// <summary>
        /// Calculates the ScrollViewer data/values from the given input.
        /// </summary>
        public void Update()
        {
            Vector3 position = Vector3.zero;
            var state = ScrollViewer.InputState.None;
            Touch[] touches = Input.touches;
            
            // Only single-finger input counts; with zero or several touches state stays None and
            // position stays zero.
            if (touches.Length == 1)
            {
                position = touches[0].position;
                switch (touches[0].phase)
                {
                    case TouchPhase.Began:
                        state = ScrollViewer.InputState.Began;
                        break;
                    
                    case TouchPhase.Moved:
                        state = ScrollViewer.InputState.Moved;
                        break;
                    
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        state = ScrollViewer.InputState.Ended;
                        break;
                }
            }

          if (this.UserInputEnabled)
            { 
                // Touch y runs from the bottom of the screen; it is flipped so it can be tested
                // against a top-left-origin BoundingBox.
                var point = new Vector2(position.x, Screen.height - position.y);
                var contains = this.BoundingBox.Contains(point);

                switch (state)
                {
                    case ScrollViewer.InputState.Began:
                        if (contains)
                        {
                            deltas.Clear();
                            // A touch on a gliding list stops it (Stop) instead of starting a new
                            // press.
                            if (this.State == ScrollViewer.ScrollViewerState.Steady)
                            {
                                this.State = ScrollViewer.ScrollViewerState.Pressed;
                                this.previousPoint = point;
                            }
                            else if (this.State == ScrollViewer.ScrollViewerState.AutoScroll)
                            {
                                this.State = ScrollViewer.ScrollViewerState.Stop;
                                this.ScrollVelocity = this.DefaultScrollVelocity;
                                this.previousPoint = point;
                                this.Slowing = false;
                            }
                        }
                        break;

                    case ScrollViewer.InputState.Moved:
                        if (contains && (this.State == ScrollViewer.ScrollViewerState.Pressed || this.State == ScrollViewer.ScrollViewerState.Stop))
                        {
                            this.ScrollVelocity = this.DefaultScrollVelocity;
                            var d = point - this.previousPoint;
                            // Movement becomes a drag only once it exceeds Threshold on either
                            // axis; for the default 10, a 10-pixel move is still a press.
                            if (d.x > this.Threshold || d.x < -this.Threshold || d.y > this.Threshold || d.y < -this.Threshold)
                            {
                                this.State = ScrollViewer.ScrollViewerState.ManualScroll;
                                this.previousPoint = point;
                            }
                        }
                        else if (this.State == ScrollViewer.ScrollViewerState.ManualScroll)
                        {
                            var delta = point - this.previousPoint;
                            var value = this.Mode == ScrollViewer.ScrollViewerMode.Horizontally ? delta.x : delta.y;
                            deltas.Add(value);
                            this.ScrollVelocity = value;
                            this.previousPoint = point;
                        }
                        break;
                    
                    case ScrollViewer.InputState.Ended:
                        if (this.State == ScrollViewer.ScrollViewerState.Pressed || this.State == ScrollViewer.ScrollViewerState.Stop)
                        {
                            this.State = ScrollViewer.ScrollViewerState.Steady;
                            this.ScrollVelocity = this.DefaultScrollVelocity;
                        }
                        else if (this.State == ScrollViewer.ScrollViewerState.ManualScroll)
                        {
                            // Release velocity is the average of all drag steps; for steps 4, 6
                            // and 8 it is 6 pixels per frame. An empty list gives 0/0 = NaN, which
                            // is reset further down.
                            this.ScrollVelocity = deltas.Sum()/deltas.Count;
                            this.previousPoint = point;
                            if (this.ScrollVelocity == 0f)
                            {
                                this.State = ScrollViewer.ScrollViewerState.Steady;
                                this.ScrollVelocity = this.DefaultScrollVelocity;
                            }
                            else
                            {
                                this.State = ScrollViewer.ScrollViewerState.AutoScroll;
                                this.Slowing = true;
                            }
                        }
                        break;
                }
            }
            // Deceleration removes 1 pixel per frame from the speed, so a fling of 6 glides 6 more
            // frames.
            if (this.Slowing)
            {
                this.ScrollVelocity = this.Deaccelerate(this.ScrollVelocity, 1f, this.MaximumScrollVelocity);
                if (this.ScrollVelocity == 0f)
                {
                    this.State = ScrollViewer.ScrollViewerState.Steady;
                    this.ScrollVelocity = this.DefaultScrollVelocity;
                    this.Slowing = false;
                }
            }

            if (!float.IsNaN(this.ScrollVelocity))
            {
                if (this.Mode == ScrollViewer.ScrollViewerMode.Horizontally)
                {
                    // The offset moves opposite to the finger, so dragging left increases the
                    // offset.
                    this.contentsOffset.x -= this.ScrollVelocity;
                }
                else
                {
                    this.contentsOffset.y -= this.ScrollVelocity;
                }
            }
            else
            {
                this.ScrollVelocity = this.DefaultScrollVelocity;
            }
            
            // The offset is clamped to 0 to (content size − box size). When content is smaller
            // than the box, the upper check sets it to a negative value.
            if (this.contentsOffset.x < 0f)
            {
                this.contentsOffset.x = 0f;
            }
            else
                if (this.contentsOffset.x > (this.ContentsSize.width - this.BoundingBox.width))
                {
                    this.contentsOffset.x = this.Clamp(this.ContentsSize.width - this.BoundingBox.width, 0f, this.ContentsSize.width - this.BoundingBox.width);
                }

            if (this.contentsOffset.y < 0f)
            {
                this.contentsOffset.y = 0f;
                if (this.ScrollVelocity != this.DefaultScrollVelocity && this.MinimumOffsetReached != null)
                {
                    this.State = ScrollViewer.ScrollViewerState.Steady;
                    this.ScrollVelocity = this.DefaultScrollVelocity;
                    this.Slowing = false;
                    this.MinimumOffsetReached();
                }
            }
            else
                if (this.contentsOffset.y > (this.ContentsSize.height - this.BoundingBox.height))
                {
                    this.contentsOffset.y = this.Clamp(this.ContentsSize.height - this.BoundingBox.height, 0f, this.ContentsSize.height - this.BoundingBox.height);
                    if (this.ScrollVelocity != this.DefaultScrollVelocity && this.MaximumOffsetReached != null)
                    {
                        this.State = ScrollViewer.ScrollViewerState.Steady;
                        this.ScrollVelocity = this.DefaultScrollVelocity;
                        this.Slowing = false;
                        this.MaximumOffsetReached();
                    }
                }
        }

        #region Helpers
        
        /// <summary>
        /// Deaccelerates the content of the scrollview wether it's true a swipe up or left.
        /// (This method can be improved by getting the current velocity delta and reflect it in the scrolling content).
        /// </summary>
        /// <param name="speed">Current velocity.</param>
        /// <param name="a">Deaccelarete speed.</param>
        /// <param name="max">Maximum velocity allowed for this view</param>
        /// <returns>Deaccelered speed.</returns>
        protected float Deaccelerate(float speed, float a, float max)
        {
            // The speed is first capped to ±max, then moved toward zero by a without crossing it;
            // speed 2.5 with a 1 gives 1.5.
            var value = this.Clamp(speed, -max, max);
            value = value == 0f ? value : value > 0f ? Math.Max(0f, value - a) : Math.Min(0f, value + a);
            return value;
        }

        /// <summary>
        /// Clamp a value between a minimum and maximum value.
        /// </summary>
        /// <param name="value">Value to constrain.</param>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <returns>Contrained value.</returns>
        protected float Clamp(float value, float minimum, float maximum)
        {
            value = value > maximum ? maximum : value;
            value = value < minimum ? minimum : value;
            return value;
        }
        
        #endregion

        #endregion

        #region Enumerations

        /// <summary>
        /// Enum holding the scrollview mode of working.
        /// </summary>
        public enum ScrollViewerMode
        {
            Horizontally, Vertically
        }

        /// <summary>
        /// Enum holding the scrollview state.
        /// </summary>
        public enum ScrollViewerState
        {
            Steady, Pressed, ManualScroll, AutoScroll, Stop
        }

        #endregion
	}
}
