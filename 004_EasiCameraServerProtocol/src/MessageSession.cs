using System;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace EasiCamera.Server.Protocol
{
	/// <summary>
	/// Message session.
	/// </summary>
	public class MessageSession : MessageClient, IMessageSession
    {
		/// <summary>
		/// Gets or sets the session identifier.
		/// </summary>
		/// <value>The session identifier.</value>
		public string SessionId { get; set; }

		/// <summary>
		/// Gets the remote ip.
		/// </summary>
		/// <value>The remote ip.</value>
		new public string RemoteIp => SocketClient != null ? SocketClient.RemoteIp : string.Empty;

		/// <summary>
		/// Gets the remote port.
		/// </summary>
		/// <value>The remote port.</value>
		public int RemotePort => SocketClient != null ? SocketClient.RemotePort : -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageSession"/> class.
		/// </summary>
		public MessageSession()
			: this(Guid.NewGuid().ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageSession"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public MessageSession(string id)
		{
			// The parameterless constructor supplies a new Guid, so every session MessageChannel
			// creates gets a distinct id.
			SessionId = id;
		}
		
		/// <summary>
		/// Sets the session.
		/// </summary>
		/// <param name="session">Session.</param>
		public void SetSession(ISocketClient session)
		{
			// Replaces the socket made by the base constructor with the accepted one. Call this
			// before StartReceive.
			SocketClient = session;
		}
	}
}
