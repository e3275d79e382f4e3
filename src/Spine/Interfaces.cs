/*
 * Small Spine contracts: updatable objects, ordered constraints, and timelines indexed by bone or
 * slot.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}

	public interface IBoneTimeline {
		int BoneIndex { get; }
	}

	public interface IConstraint : IUpdatable {
		int Order { get; }
	}

	public interface ISlotTimeline {
		int SlotIndex { get; }
	}
}
