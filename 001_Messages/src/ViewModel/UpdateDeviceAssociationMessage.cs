namespace RaldaZa.ViewModel
{
	using System.Collections.Generic;

	/// <summary>
	/// The class UpdateDeviceAssociationMessage carries the association between devices.
	/// </summary>
	public class UpdateDeviceAssociationMessage
	{
		/// <summary>
		/// The device association.
		/// </summary>
		public Dictionary<string, string> DeviceAssociation;

		/// <summary>
		/// Initializes a new instance of the <see cref="UpdateDeviceAssociationMessage"/> class.
		/// </summary>
		/// <param name="deviceAssociation">Device association.</param>
		public UpdateDeviceAssociationMessage(Dictionary<string, string> deviceAssociation)
		{
			// The dictionary reference is stored as given. Changes the sender makes afterwards are
			// visible to every receiver.
			this.DeviceAssociation = deviceAssociation;
		}
	}
}
