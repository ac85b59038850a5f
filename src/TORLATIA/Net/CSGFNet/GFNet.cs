/*
 * Abstract client core for a JSON service reached over a socket. Create builds a concrete subclass
 * through GFNetType and stores the server, handler, timeout and packet flags. Connect runs
 * ConnectInternal on a worker; ConnectInternal gets the endpoint from a balancer or from an
 * explicit addr/port and passes it to the subclass's ConnectPrivate. Outgoing requests take a
 * number from NextSeq, are queued in reqs as ReqItem entries with a deadline, and are sent through
 * SendInternal. Subclasses feed received packets into PacketRcvProc, which dispatches on packet
 * kind and matches 'S' replies to queued handlers by sequence number. After a successful connect,
 * a Checker thread sends 'H' heartbeats and fails overdue requests with errRes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

using NetworkInformation = System.Net.NetworkInformation;


namespace TORLATIA.Net.CSGFNet {

	public abstract class GFNet {


		/// <summary>
		/// Callback used both for request replies and for connect results; it receives the reply
		/// JSON, or the shared errRes when a request times out.
		/// </summary>
		public delegate void ResponseReceived (Json result);


		/// <summary>
		/// Each entry is a {svcId, funcId} pair; CheckApndrRmvr saves a copy into reqsave of every
		/// outgoing request item that matches one of these pairs.
		/// </summary>
		internal static readonly string[][] GFS_REQ_APNDR = new string[][] {
			new string[]{ "USR", "LoginUpdt" },
			new string[]{ "NETG", "JoinChannel" }
		};
		/// <summary>
		/// An outgoing item matching one of these pairs removes the first reqsave entry whose svcId
		/// and funcId equal that same pair.
		/// </summary>
		internal static readonly string[][] GFS_REQ_RMVR = new string[][] {
			new string[]{ "USR", "LogoutUpdt"},
			new string[]{ "NETG", "LeaveChannel" }
		};

		/// <summary>
		/// Key that marks an incoming 'E' or 'R' packet as internal, which sends it to ProcessProto
		/// instead of evtHdr; ProcessProtoRequest also sets it true on its reply.
		/// </summary>
		internal static readonly string GFS_INT_PROTO = "proto";
		/// <summary>
		/// Keys under which values from a userInfo command are kept in variables, and which
		/// ProcessProtoRequest can return.
		/// </summary>
		internal static readonly string GFS_INT_UKEY = "userKey";
		internal static readonly string GFS_INT_CKEY = "custKey";

		/// <summary>
		/// Field that holds the command of an internal event; ProcessProtoEvents accepts reconnect
		/// and userInfo and throws on anything else.
		/// </summary>
		internal static readonly string GFS_JSN_CMD = "command";
		internal static readonly string GFS_CMD_RECONN = "reconnect";

		internal static readonly string GFS_CMD_USERINFO = "userInfo";

		internal static readonly string GFS_JSN_ADDR = "addr";
		internal static readonly string GFS_JSN_PORT = "port";

		internal static readonly string GFS_JSN_REQNO = "reqno";
		internal static readonly string GFS_JSN_SVCID = "svcid";
		internal static readonly string GFS_JSN_FUNCID = "funcid";
		internal static readonly string GFS_JSN_PARAMS = "params";

		/// <summary>
		/// Read from outgoing requests in CheckApndrRmvr and from incoming internal messages in
		/// ProcessProto.
		/// </summary>
		internal static readonly string GFS_JSN_REQS = "requests";
		internal static readonly string GFS_JSN_RESS = "results";
		internal static readonly string GFS_JSN_EVTS = "events";

		internal static readonly string GFS_JSN_SUCC = "success";

		/// <summary>
		/// JSON is turned into UTF-8 bytes before the length header is built, so the header counts
		/// bytes, not characters.
		/// </summary>
		internal static readonly System.Text.Encoding NETCHARSET = System.Text.Encoding.UTF8;

		/// <summary>
		/// Upper bound on a balancer reply body, checked before the receive buffer is allocated.
		/// </summary>
		internal static readonly int MAXPKTSZ = 65536;


		/// <summary>
		/// Milliseconds without a heartbeat after which Checker sends an 'H' packet; subclasses can
		/// change it through GetCheckTime.
		/// </summary>
		internal static readonly int CHECKTM = 10 * 1000;

		// modified to respond with the same format as GFS response
		internal static readonly JsonBase.Json errRes = new JsonObject ()
			.Put (GFS_JSN_SUCC, false)
			.Put ("resCode", -1)
			.Put ("resMsg", "request timedout.")
			.Put ("results", new JsonArray() );

		private static string clsname;

		/// <summary>
		/// GetCurrentMethod here is GFNet's static constructor, so clsname and ToString give the
		/// base class name even for subclasses.
		/// </summary>
		static GFNet() {
			clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;
		}

		/// <summary>
		/// Last number issued by NextSeq; 0 means none has been issued yet, and Initialize resets
		/// it to 0.
		/// </summary>
		internal long msgseq;
		/// <summary>
		/// svraddr/svrport are the server given to Create; raddr/rport are the endpoint actually
		/// passed to ConnectPrivate.
		/// </summary>
		internal string svraddr;
		internal int svrport;
		internal string raddr;
		internal IGFNetEventHandler evtHdr;

		/// <summary>
		/// True from just before ConnectPrivate until Close or ConnClose; Request and SendEvent
		/// require it, and the Checker loop exits once it is false.
		/// </summary>
		internal bool brunning;

		/// <summary>
		/// Saved copies of request items matching GFS_REQ_APNDR, guarded by a lock on the list
		/// itself; Initialize does not clear it.
		/// </summary>
		internal LinkedList<Json> reqsave = new LinkedList<Json> ();
		internal GFPacket reqspkt;
		internal GFPacket resppkt;
		internal GFNetType stype;

		/// <summary>
		/// Milliseconds; used for the balancer connect and socket timeouts, for each ReqItem
		/// deadline, and for the wait of a suspended Checker.
		/// </summary>
		internal int timeout = 20000;
		internal int rport = -1;

		internal Json conreq;
		/// <summary>
		/// Holds custKey/userKey set by userInfo events; a name not stored here comes back as null
		/// from ProcessProtoRequest.
		/// </summary>
		internal Hashtable variables = new Hashtable ();

		internal string stayMon;
		internal string stayKey;
		internal string s2StayKey;

		internal string svcaId;
		/// <summary>
		/// Environment.TickCount of the last heartbeat, compared against GetCheckTime in Checker.
		/// </summary>
		internal long lastCheck;
		Checker checker ;

		internal bool isDebug;
		/// <summary>
		/// Lets ConnectionClosed be raised once per connection; Initialize clears it for the next
		/// one.
		/// </summary>
		internal bool isInformed = false;
		internal bool isEnc;
		internal bool isZip;
		internal bool isEncZip;
		/// <summary>
		/// While set, 'Q' packets are ignored, InformClosed does nothing and Checker waits up to
		/// timeout on each pass.
		/// </summary>
		internal bool isSuspended = false;
		/// <summary>
		/// Set by Checker.Terminate so the interrupt it triggers is not reported through
		/// ExceptionOccurred.
		/// </summary>
		bool interrupted;
		internal int resendrcnt ;
		internal int resendscnt ;
		internal int reconcnt = 0;

		/// <summary>
		/// Static, so it applies to every instance; when true ConnectBalancer skips the IPv4
		/// exchange and uses ConnectBalancerIPv6.
		/// </summary>
		internal static bool isIPv6 = false;

		/// <summary>
		/// Requests waiting for an 'S' reply, in send order; guarded by lock(reqs), while
		/// Initialize swaps in a new list under lock(this).
		/// </summary>
		internal LinkedList<ReqItem> reqs = new LinkedList<ReqItem> ();
		internal object seqlock = new object ();


		/// <summary>
		/// Subclasses supply the transport; ConnectInternal treats a null reply from ConnectPrivate
		/// as a failed connect and closes.
		/// </summary>
		internal abstract Json ConnectPrivate(string addr, int port, Json req);

		internal abstract void ClosePrivate();

		internal abstract void SendPrivate(GFPacket data);


		/// <summary>
		/// Calls ConnectionClosed from Run, so the handler is not called inside the lock that
		/// InformClosed holds.
		/// </summary>
		class CloseThread : ThreadWrapper {
			GFNet net;

			public CloseThread(GFNet net) {
				this.net = net;
			}

			public override void Run() {
				net.evtHdr.ConnectionClosed ();
			}
		}

		/// <summary>
		/// Raises ConnectionClosed at most once per connection, and not at all while suspended.
		/// </summary>
		internal void InformClosed ()
		{
			lock (this) {
				if (!isInformed && !isSuspended) {
					isInformed = true;
					new CloseThread (this).Start ();
				}
			}
		}

		/// <summary>
		/// Resets per-connection state so the instance can connect again, closing the transport
		/// first if it is still running. Settings from Create, isSuspended, reqsave and variables
		/// are kept.
		/// </summary>
		internal void Initialize() {
			lock (this) {
				if (brunning) {
					ClosePrivate ();
				}

				msgseq = 0;
				raddr = null;
				rport = -1;
				brunning = false;
				reqspkt = null;
				resppkt = null;
				reqs = new LinkedList<ReqItem> ();

				stayMon = null;
				stayKey = null;
				s2StayKey = null;

				lastCheck = 0;
				checker = null;
				interrupted = false;

				isInformed = false;

				reconcnt = 0;
			}
		}


		public override string ToString() {
			return clsname;
		}


		internal virtual void SendInternal(GFPacket data) {
			SendPrivate (data);
		}

		internal virtual int GetCheckTime() {
			return CHECKTM;
		}

		/// <summary>
		/// Passed into every GFPacket built here; 0 in this class, and subclasses may override it.
		/// </summary>
		internal virtual long GetSessionKey() {
			return 0;
		}

		public static GFNet Create(string addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout) {

			return Create (addr, port, type, evtHdr, timeout, false);
		}

		public static GFNet Create(string addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout,

			bool isDebug) {

			return Create (addr, port, type, evtHdr, timeout, isDebug, false, false);
		}

		/// <summary>
		/// Instantiate yields the concrete subclass; isEncZip is derived, so isEnc=true with
		/// isZip=false gives false.
		/// </summary>
		public static GFNet Create(string addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout,

			bool isDebug, bool isEnc, bool isZip) {

			GFNet net = type.Instantiate ();
			net.stype = type;
			net.SetParams (addr, port, evtHdr, timeout, isEnc);
			net.isDebug = isDebug;
			net.isEnc = isEnc;
			net.isZip = isZip;
			net.isEncZip = isEnc && isZip;

			return net;
		}

		/// <summary>
		/// A NetworkInformationException from the IPv6 property lookup gives false; other
		/// exceptions propagate.
		/// </summary>
		public static bool InterfaceHasIpv6Enabled(NetworkInformation.NetworkInterface @interface) {
			try {
				return @interface.GetIPProperties().GetIPv6Properties().Index > -999;
			} catch (NetworkInformation.NetworkInformationException) {
				return false;
			} catch (Exception e) {
				throw e;
			}
		}


		/// <summary>
		/// Asks the balancer at svraddr:svrport which endpoint to use, only when raddr/rport are
		/// unset. Request and reply are each a 5-byte length header followed by UTF-8 JSON, and the
		/// reply's ipAddr and portNo become raddr and rport. Any failure, including an out-of-range
		/// size, is wrapped in GFNetException, and stream and socket are closed in finally.
		/// </summary>
		void ConnectBalancer() {
			lock (this) {
				if (!isIPv6 && (raddr == null || rport == -1)) {
					Socket socket = null;
					Stream ins = null;

					try {
						socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
						if (GFNetUtils.ConnectTimeouted(socket, svraddr, svrport, GetTimeout())) {
							socket.ReceiveTimeout = GetTimeout();
							socket.SendTimeout = GetTimeout();

							Json req = new JsonObject ()
								.Put ("proto", stype.GetSType ()).Put ("svcaId", svcaId);

							MemoryStream bos = new MemoryStream ();
							byte[] buf = NETCHARSET.GetBytes (req.ToJsonString ());
							// The header carries the body's byte length in 5 bytes; a 40-byte body
							// is sent as 5 header bytes followed by those 40 bytes.
							StrUtils.Write (bos, StrUtils.ToHexBytes (buf.Length, 5));
							StrUtils.Write (bos, buf);

							ins = new NetworkStream (socket);
							buf = bos.ToArray ();
							StrUtils.Write (ins, buf);

							buf = new byte[5];
							// The 5-byte reply header gives the body length, which must be within
							// 0..MAXPKTSZ before a buffer of that size is allocated.
							StrUtils.Read (ins, buf);
							long rawSize = StrUtils.HexToLong (buf);
							if (rawSize < 0 || rawSize > MAXPKTSZ) {
								throw new Exception ("invalid response size: " + rawSize);
							}
							// The range check above keeps this cast within int.
							int size = (int)rawSize; 
							buf = new byte[size];
							StrUtils.Read (ins, buf);
							String jsonStr = NETCHARSET.GetString (buf);
							Console.WriteLine ("received ->" + jsonStr);
							JsonObject res = (JsonObject) Json.Parse (jsonStr);

							raddr = res.GetString ("ipAddr");
							rport = res.GetInt ("portNo");
							Console.WriteLine ("res.ToJsonString() -> " + res.ToJsonString());
						} else {
							throw new Exception ("connect failed.");
						}
					} catch (Exception e) {
						throw new GFNetException ("cannot connect to " + GetSvraddr() + ":" + GetSvrport (), e);
					} finally {
						try {
							if (ins != null) {
								ins.Close ();
							}
						} catch (Exception) {}
						try {
							socket.Close ();
						}  catch (Exception) {}
					}
				}
			}

			Console.WriteLine ("isIPv6 : " + isIPv6);
			// With isIPv6 set, the locked block above is skipped and the same exchange runs over
			// an IPv6 socket.
			if (isIPv6) {
				ConnectBalancerIPv6 ();
			}

		}

		/// <summary>
		/// Same balancer exchange as ConnectBalancer, but over an InterNetworkV6 socket; skipped
		/// when raddr/rport are already known.
		/// </summary>
		void ConnectBalancerIPv6() {
			lock (this) {
				Console.WriteLine ("raddr : " + raddr + ", rport: " + rport);
				if (raddr == null || rport == -1) {
					Socket socket = null;
					Stream ins = null;

					try {
						socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
						if (GFNetUtils.ConnectTimeouted(socket, svraddr, svrport, GetTimeout())) {
							socket.ReceiveTimeout = GetTimeout();
							socket.SendTimeout = GetTimeout();

							Json req = new JsonObject ()
								.Put ("proto", stype.GetSType ()).Put ("svcaId", svcaId);

							MemoryStream bos = new MemoryStream ();
							byte[] buf = NETCHARSET.GetBytes (req.ToJsonString ());
							StrUtils.Write (bos, StrUtils.ToHexBytes (buf.Length, 5));
							StrUtils.Write (bos, buf);

							ins = new NetworkStream (socket);
							buf = bos.ToArray ();
							StrUtils.Write (ins, buf);

							buf = new byte[5];
							StrUtils.Read (ins, buf);
							long rawSize = StrUtils.HexToLong (buf);
							if (rawSize < 0 || rawSize > MAXPKTSZ) {
								throw new Exception ("invalid response size: " + rawSize);
							}
							int size = (int)rawSize; 
							buf = new byte[size];
							StrUtils.Read (ins, buf);
							String jsonStr = NETCHARSET.GetString (buf);
							Console.WriteLine ("received ->" + jsonStr);
							JsonObject res = (JsonObject) Json.Parse (jsonStr);

							raddr = res.GetString ("ipAddr");
							rport = res.GetInt ("portNo");
							Console.WriteLine ("res.ToJsonString() -> " + res.ToJsonString());
						} else {
							throw new Exception ("connect failed.");
						}
					} catch (Exception e) {
						Console.WriteLine ("Exception : " + isIPv6);
						throw new GFNetException ("cannot connect to " + GetSvraddr() + ":" + GetSvrport (), e);
					} finally {
						try {
							if (ins != null) {
								ins.Close ();
							}
						} catch (Exception) {}
						try {
							socket.Close ();
						}  catch (Exception) {}
					}
				}
			}

		}

		class GFConnector : ThreadWrapper {
			ResponseReceived handler;
			GFNet net;
			Json req;

			public GFConnector(ResponseReceived handler, Json req, GFNet net) {
				this.handler = handler;
				this.req = req;
				this.net = net;
			}


			public override void Run() {
				Json result = net.ConnectInternal (req);
				handler (result);
			}
		}

		/// <summary>
		/// Returns at once; the handler later receives ConnectInternal's result from the
		/// connector's Run.
		/// </summary>
		public void Connect (Json req, ResponseReceived handler) {
			new GFConnector (handler, req, this).Start ();
		}


		internal Json ConnectInternal(Json req) {
			Console.WriteLine ("ConnectInternal req");
			return ConnectInternal (req, null, 0);
		}

		/// <summary>
		/// Resets state, requires svcaId, and takes the endpoint from the balancer when addr is
		/// null or from addr:port otherwise. If ConnectPrivate's reply has resCode 0, its 'result'
		/// member (or the whole reply when that is absent) is returned and Checker is started.
		/// Otherwise the connection is closed and null is returned. An exception closes the
		/// connection and surfaces as GFNetException.
		/// </summary>
		internal Json ConnectInternal(Json req, string addr, int port) {
			Console.WriteLine ("ConnectInternal " + brunning);
			if (!brunning) {
				try {
					Initialize ();

					svcaId = ((JsonObject)req).GetString ("svcaId");
					if (StrUtils.IsNull (svcaId)) {
						throw new GFNetException ("required element 'svcaId' missing.");
					}

					if (addr == null) {
						ConnectBalancer ();
					} else {
						raddr = addr;
						rport = port;
					}

					// Set before ConnectPrivate so that Close, which acts only while brunning is
					// true, can undo a failed attempt.
					brunning = true;
					JsonBase.Json result = null;
					JsonBase.Json res = ConnectPrivate(raddr, rport, req);
					if (res != null) {
						JsonBase.JsonObject r = (JsonObject) res;
						if (r.GetInt ("resCode") == 0) {

							JsonBase.Json tmp = r.Get ("result");

							if (tmp != null) {
								result = tmp;
							} else {
								result = r;
							}

							if(checker==null) {
								checker = new Checker(this);
								checker.Start();
							}
						}
					}


					// A null reply or a non-zero resCode leaves result null; the connection is
					// closed, but conreq is still kept for Reconnect.
					if (result == null) {
						Close ();
					}
					conreq = req;
					return result;
				} catch (Exception e) {
					Close ();

					if (e is GFNetException)
						throw (GFNetException)e;
					else
						throw new GFNetException ("connect failed.", e);
				}
			} else {
				throw new GFNetException ("connected already.");
			}
		}

		/// <summary>
		/// Does nothing unless running. It clears the endpoint so the next connect asks the
		/// balancer again, stops Checker, then calls ClosePrivate outside the lock.
		/// </summary>
		public void Close() {
			if (brunning) {
				lock (this) {
					raddr = null;
					rport = -1;
					brunning = false;

					if(checker!=null) {
						checker.Terminate();
						checker =null;
					}
				}
				ClosePrivate ();
			}
		}

		public virtual void Request(Json req, IResponseHandler handler) {
			Request (req, handler.ResponseReceived);
		}

		/// <summary>
		/// For each item in the 'requests' array, compares its svcId and funcId with both tables.
		/// Example: an item USR/LoginUpdt adds a copy to reqsave, and an item NETG/LeaveChannel
		/// removes the first saved NETG/LeaveChannel entry.
		/// </summary>
		internal void CheckApndrRmvr(Json req){

			JsonArray reqs = (JsonArray) ((JsonObject) req).Get (GFS_JSN_REQS);

			for (int i = 0; i < reqs.Size (); i++) {
				JsonObject rqt = (JsonObject) reqs.Get (i);

				string rqt_svc = rqt.GetString ("svcId");
				string rqt_fnc = rqt.GetString ("funcId");

				for (int j = 0; j < GFNet.GFS_REQ_APNDR.Length; j++) {
					string[] reqS = GFNet.GFS_REQ_APNDR [j];
					if (reqS [0].Equals (rqt_svc) && reqS [1].Equals (rqt_fnc)) {
						lock (reqsave) {
							reqsave.AddLast (rqt.Duplicate ());
						}
					}
				}

				for (int j = 0; j < GFNet.GFS_REQ_RMVR.Length; j++) {
					string[] reqS = GFNet.GFS_REQ_RMVR [j];
					if (reqS [0].Equals (rqt_svc) && reqS [1].Equals (rqt_fnc)) {
						lock (reqsave) {
							foreach (Json j2 in reqsave) {
								JsonObject jo;
								jo = (JsonObject)j2;
								if (reqS [0].Equals (jo.GetString ("svcId")) && reqS [1].Equals (jo.GetString ("funcId"))) {
									// The break right after Remove ends the foreach before its
									// enumerator moves on over the changed list.
									reqsave.Remove (j2);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The ReqItem is queued before sending, so a fast 'S' reply can already find it; the
		/// packet's own sequence number is the key matched against GetRser.
		/// </summary>
		public virtual void Request(Json req, ResponseReceived handler) {
			if (brunning) {

				CheckApndrRmvr (req);

				GFPacket pkt = new GFPacket ('R', NextSeq (), 0, req, isEnc, isDebug, isZip, isEncZip, GetSessionKey ());

				lock (reqs) {
					reqs.AddLast(new ReqItem(pkt.GetPser(), handler, this));
				}

				lock (this) {
					SendInternal (pkt);
				}
			} else {
				throw new GFNetException ("socket not connected.");
			}
		}

		/// <summary>
		/// Sends an 'E' packet without a ReqItem, so no reply or timeout is tracked for it.
		/// </summary>
		public void SendEvent(Json evt) {
			if (brunning) {
				GFPacket pkt = new GFPacket ('E', NextSeq (), 0, evt, isEnc, isDebug, isZip, isEncZip, GetSessionKey ());
				SendInternal (pkt);
			} else {
				throw new GFNetException ("socket not connected.");
			}
		}


		/// <summary>
		/// Wraps from 0xFFFFFFFF back to 1 and skips 0, so after 4294967295 comes 1; seqlock gives
		/// concurrent callers distinct numbers.
		/// </summary>
		internal virtual long NextSeq() {
			lock (seqlock) {
				if (msgseq == 0xFFFFFFFFL) {
					return (msgseq = 1);
				} else {
					return ++msgseq;
				}
			} 
		}

		internal Json NotImplemented(GFPacket pkt) {
			return null;
		}

		/// <summary>
		/// Hooks that PacketRcvProc calls for 'D', 'Q' and 'T' packets; in this class they return
		/// null, and ConnClose also clears brunning.
		/// </summary>
		internal virtual Json ConnAccept(GFPacket pkt) {
			return NotImplemented (pkt);
		}

		internal virtual Json ConnClose(GFPacket pkt) {
			brunning = false;
			return NotImplemented (pkt);
		}

		internal virtual void WaitClose() {
		}

		internal virtual Json ResendRequest(GFPacket pkt) {
			return NotImplemented (pkt);
		}


		/// <summary>
		/// Closes and connects again with the saved conreq; addr null goes through the balancer
		/// again, because Close cleared raddr/rport.
		/// </summary>
		protected void Reconnect (string addr, int port)
		{
			Console.WriteLine ("Reconnect " + addr + ", " + port);

			Close ();
			ConnectInternal (conreq, addr, port);
		}

		internal void Reconnect ()
		{
			Reconnect (null, 0);
		}


		/// <summary>
		/// reconnect reconnects through the balancer. userInfo stores a non-empty custKey/userKey
		/// and keeps the old value when one is empty. Every path returns null or throws, so an
		/// internal 'R' event gets no reply.
		/// </summary>
		internal Json ProcessProtoEvents(JsonObject evts) {

			string command = evts.GetString (GFS_JSN_CMD);
			if (command != null) {
				if(GFS_CMD_RECONN.Equals(command)) {
					Reconnect();
				}else if(GFS_CMD_USERINFO.Equals(command)) {

					string ckey = evts.GetString (GFS_INT_CKEY);
					string ukey = evts.GetString (GFS_INT_UKEY);

					if (!StrUtils.IsNull (ckey)) {
						variables [GFS_INT_CKEY] = ckey;
					}
					if (!StrUtils.IsNull (ukey)) {
						variables [GFS_INT_UKEY] = ukey;
					}
				}else {
					throw new GFNetException ("unknown command: " + evts.ToJsonString ());
				}
			} else {
				throw new GFNetException ("command not found in internal protocol: " + evts.ToJsonString ());
			}
			return null;
		}

		/// <summary>
		/// Builds {proto: true, results: {name: value}}; for example ["userKey"] after a userInfo
		/// event gives results {userKey: stored value}.
		/// </summary>
		internal Json ProcessProtoRequest(JsonArray reqs) {

			JsonObject ret = new JsonObject ();
			ret.Put (GFS_INT_PROTO, true);

			JsonObject results = new JsonObject();
			ret.Put (GFS_JSN_RESS, results);


			for (int i = 0; i < reqs.Size (); i++) {
				var req = reqs.GetString (i);
				results.Put (req, (string)variables [req]);

			}
			return ret;
		}

		/// <summary>
		/// When both are present, 'events' wins over 'requests'.
		/// </summary>
		internal Json ProcessProto(JsonObject req) {

			JsonObject evts = (JsonObject) req.Get (GFS_JSN_EVTS);
			JsonArray reqs = (JsonArray) req.Get (GFS_JSN_REQS);
			if (evts != null) {
				return ProcessProtoEvents (evts);
			}else if (reqs != null) { 
				return ProcessProtoRequest (reqs);
			} else {
				throw new GFNetException ("unknown internal protocol: " + req.ToJsonString ());
			}
		}


		/// <summary>
		/// Dispatches one received packet by kind. The whole dispatch holds lock(this), so handlers
		/// called here also hold up Request's send and the next dispatch until they return.
		/// </summary>
		internal virtual void PacketRcvProc(GFPacket pkt) {
			lock(this) {

				char type = pkt.GetPkind();

				switch (type) {
				case 'D':
					ConnAccept (pkt);
					break;

				case 'Q':
					// While suspended, a 'Q' from the server is ignored and the connection is
					// kept.
					if (isSuspended) {
						break;
					}
					ConnClose (pkt);
					break;

				case 'E':
					JsonObject evt = (JsonObject)pkt.GetJsn ();

					if (evt.GetBoolean (GFS_INT_PROTO)) {
						ProcessProto (evt);
					} else {
						evtHdr.EventReceived (evt);
					}

					break;

				case 'R':
					JsonObject req = (JsonObject)pkt.GetJsn ();
					Json res = null;

					if (req.GetBoolean (GFS_INT_PROTO)) {
						res = ProcessProto (req);
					} else {
						res = evtHdr.RequestReceived (req);
					}
					// Only a non-null result is answered, with an 'S' packet whose reference
					// number is the request's GetPser.
					if (res != null) {
						SendInternal (new GFPacket ('S', NextSeq (), pkt.GetPser (), res, isEnc, isDebug, isZip, isEncZip, GetSessionKey ()));
					}
					break;

				case 'T':
					resendrcnt++;
					ResendRequest (pkt);
					break;

				case 'S':
					ResponseReceived cb = null;
					lock (reqs) {
						// The first item with the matching sequence is removed, and break stops
						// iterating the changed list; a reply with no match, for example one
						// already timed out, is dropped.
						foreach (ReqItem req1 in reqs) {
							if (req1.msgseq == pkt.GetRser ()) {
								reqs.Remove (req1);
								cb = req1.handler;
								break;
							}
						}
					}

					// The callback runs after lock(reqs) is released, so it does not block
					// Checker's timeout scan.
					if (cb != null) {
						cb (pkt.GetJsn ());
					}
					break;
				case 'H':
					break;
				default:
					throw new GFNetException ("unknown packet indicator: " + pkt.GetPkind ());
				}
			}
		}

		/// <summary>
		/// Loop started by ConnectInternal after a successful connect. Each pass sleeps one second,
		/// sends a heartbeat when none was sent for GetCheckTime ms, and fails overdue requests.
		/// When brunning turns false the loop ends and raises ConnectionClosed once through
		/// InformClosed.
		/// </summary>
		class Checker : ThreadWrapper {

			Thread curr;
			GFNet net;

			public Checker(GFNet net) {
				this.net = net;
			}

			public override void Run() {
				curr = Thread.CurrentThread ;

				net.lastCheck = Environment.TickCount;

				while (net.brunning) {
					
					try {

						Thread.Sleep(1000);
						if (net.isSuspended) {
							lock (this) {
								// Nothing in this class pulses this monitor, so the wait ends
								// after timeout or on Terminate's interrupt.
								Monitor.Wait (this, net.timeout);
							}
						}

						// With CHECKTM 10000 and lastCheck 5000, a TickCount of 15000 sends 'H'
						// and 14999 does not.
						if (Environment.TickCount - net.lastCheck >= net.GetCheckTime ()) {
							GFPacket pkt = new GFPacket ('H', net.NextSeq (), 0, null, net.isEnc, net.isDebug, net.isZip, net.isEncZip, net.GetSessionKey ());
							net.SendInternal (pkt);
							net.lastCheck = Environment.TickCount;
						}


						// Overdue items are collected first and removed after the scan, because
						// removing inside the foreach would break the enumeration; CheckTimedout
						// has already given their handlers errRes.
						ArrayList s = new ArrayList ();
						long current = Environment.TickCount;
						lock (net.reqs) {
							foreach (ReqItem req in net.reqs) {
								if (req.CheckTimedout (current))
									s.Add (req);
							}

							foreach (ReqItem req in s) {
								net.reqs.Remove (req);
							}
						}

					} catch (Exception e) {
						// Terminate's interrupt lands here with interrupted set and is not
						// reported. Other errors close the connection, which ends the loop, and
						// are passed to ExceptionOccurred.
						if (!net.interrupted) {
							try {
								net.Close();
							} catch (GFNetException) {}

							net.evtHdr.ExceptionOccurred (e);
						}
					}
				}

				try {
					net.InformClosed();
				} catch (Exception) {}
			}

			/// <summary>
			/// Does nothing until Run has recorded its thread.
			/// </summary>
			public void Terminate() {
				if (curr != null) {
					net.interrupted = true;
					curr.Interrupt ();
				}
			}
		}

		/// <summary>
		/// limitTime is the TickCount at creation plus timeout; an item created at 1000 with
		/// timeout 20000 expires once a check sees a current value above 21000.
		/// </summary>
		internal class ReqItem {
			public long msgseq;
			public ResponseReceived handler;
			public long limitTime;

			public ReqItem (long msgseq, ResponseReceived handler, GFNet net)
			{
				this.msgseq = msgseq;
				this.handler = handler;

				limitTime = Environment.TickCount + net.timeout;
			}

			public bool CheckTimedout(long current) {
				if (limitTime < current) {
					handler (GFNet.errRes);
					return true;
				}
				return false;
			}
		}

		internal void SetParams(string addr, int port, IGFNetEventHandler evtHdr, int timeout, bool isEnc) {
			svraddr = addr;
			svrport = port;
			this.evtHdr = evtHdr;
			this.timeout = timeout;
		}

		public int GetTimeout() {
			return timeout;
		}

		public String GetSvraddr() {
			return svraddr;
		}

		public int GetSvrport() {
			return svrport;
		}

		public bool IsRunning() {
			return brunning;
		}


		public void SetDebug(bool isDebug) {
			this.isDebug = isDebug;
		}

		/// <summary>
		/// SetEncryption and SetZip keep isEncZip equal to isEnc &amp;&amp; isZip for packets built
		/// afterwards.
		/// </summary>
		public void SetEncryption(bool isEnc) {
			this.isEnc = isEnc;
			isEncZip = this.isEnc && isZip;
		}

		public void SetZip(bool isZip) {
			this.isZip = isZip;
			isEncZip = isEnc && this.isZip;
		}

		/// <summary>
		/// resendrcnt counts the 'T' packets handled in PacketRcvProc.
		/// </summary>
		public int GetResendRecvCount() {
			return resendrcnt;
		}

		public int GetResendSendCount() {
			return resendscnt;
		}

	}
}
