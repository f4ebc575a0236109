// A stand-in for a MongoDB server, for running the case base (MongoCB) on this machine.
// It answers what MongoDB.Driver sends through MongoCB: the isMaster handshake over OP_QUERY, then
// find, update (whole-document replacement, with upsert) and delete over OP_MSG, and {ok: 1} for
// any other command. Documents live in memory per database and collection; filters match by
// equality on top-level fields. Usage: MongoStandIn [port], port 27017 by default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

/// <summary>
/// Main gives each accepted connection a background thread running Serve. Serve reads each
/// message's header and answers on the same stream: OP_QUERY goes to Handshake, and OP_MSG goes
/// through ReadMessage to Command. All connections share the collections map, keyed by
/// "db.collection", under a lock.
/// </summary>
class Program
{
    const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;

    static readonly Dictionary<string, List<BsonDocument>> collections = new Dictionary<string, List<BsonDocument>>();
    static int connections;

    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 27017);
        listener.Start();
        Console.WriteLine("MongoStandIn listening on " + listener.LocalEndpoint);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        int connectionId = Interlocked.Increment(ref connections);
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new BinaryReader(stream);
            var writer = new BinaryWriter(stream);
            try
            {
                while (true)
                {
                    int length = reader.ReadInt32();
                    int requestId = reader.ReadInt32();
                    reader.ReadInt32(); // responseTo
                    int opCode = reader.ReadInt32();
                    var body = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 16)));
                    if (opCode == OpQuery)
                    {
                        body.ReadInt32(); // flags
                        ReadCString(body); // full collection name
                        body.ReadInt64(); // numberToSkip, numberToReturn
                        ReadDocument(body);
                        var reply = Handshake(connectionId).ToBson();
                        WriteHeader(writer, 16 + 20 + reply.Length, requestId, OpReply);
                        writer.Write(0); // responseFlags
                        writer.Write(0L); // cursorID
                        writer.Write(0); // startingFrom
                        writer.Write(1); // numberReturned
                        writer.Write(reply);
                    }
                    else if (opCode == OpMsg)
                    {
                        // A reply is sent even when flagBits sets moreToCome, whereas MongoDB
                        // sends none then.
                        var reply = Command(ReadMessage(body)).ToBson();
                        WriteHeader(writer, 16 + 5 + reply.Length, requestId, OpMsg);
                        writer.Write(0); // flagBits
                        writer.Write((byte)0);
                        writer.Write(reply);
                    }
                    writer.Flush();
                }
            }
            catch (EndOfStreamException) { }
            catch (IOException) { }
        }
    }

    static BsonDocument Handshake(int connectionId) => new BsonDocument
    {
        { "ismaster", true }, { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 },
        { "maxWriteBatchSize", 100000 }, { "minWireVersion", 0 }, { "maxWireVersion", 8 },
        { "connectionId", connectionId }, { "ok", 1 }
    };

    /// <summary>The kind-0 body, with the documents of each kind-1 section put under its name.</summary>
    static BsonDocument ReadMessage(BinaryReader body)
    {
        bool checksum = (body.ReadUInt32() & 1) != 0;
        BsonDocument command = null;
        var sections = new List<(string, BsonArray)>();
        while (body.BaseStream.Length - body.BaseStream.Position > (checksum ? 4 : 0))
        {
            if (body.ReadByte() == 0)
            {
                command = ReadDocument(body);
                continue;
            }
            long end = body.BaseStream.Position + body.ReadInt32();
            string name = ReadCString(body);
            var documents = new BsonArray();
            while (body.BaseStream.Position < end) documents.Add(ReadDocument(body));
            sections.Add((name, documents));
        }
        foreach (var (name, documents) in sections) command[name] = documents;
        return command;
    }

    static BsonDocument Command(BsonDocument command)
    {
        string name = command.GetElement(0).Name;
        // The driver's monitor repeats the handshake over OP_MSG.
        if (name == "isMaster") return Handshake(0);
        // Commands such as insert get ok without storing anything, unlike MongoDB.
        if (name != "find" && name != "update" && name != "delete") return new BsonDocument("ok", 1);

        string ns = command["$db"].AsString + "." + command[0].AsString;
        lock (collections)
        {
            if (!collections.TryGetValue(ns, out var documents))
                collections[ns] = documents = new List<BsonDocument>();

            if (name == "find")
            {
                // Projection, sort, skip and limit are ignored here, while MongoDB applies them.
                var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                var found = new BsonArray(documents.Where(d => Matches(d, filter)));
                return new BsonDocument
                {
                    { "cursor", new BsonDocument { { "firstBatch", found }, { "id", 0L }, { "ns", ns } } }, { "ok", 1 }
                };
            }

            int n = 0, modified = 0;
            var upserted = new BsonArray();
            if (name == "update")
            {
                var updates = command["updates"].AsBsonArray;
                for (int index = 0; index < updates.Count; index++)
                {
                    var update = updates[index].AsBsonDocument;
                    var filter = update["q"].AsBsonDocument;
                    var replacement = update["u"].AsBsonDocument;
                    // Only the first match is replaced, and the "multi" field is ignored. A "u"
                    // holding $ operators is stored as it stands, whereas MongoDB applies the
                    // operators and, with multi, updates every match.
                    int at = documents.FindIndex(d => Matches(d, filter));
                    if (at >= 0)
                    {
                        replacement["_id"] = documents[at]["_id"];
                        documents[at] = replacement;
                        n++;
                        // A match counts as modified even when the replacement changes nothing,
                        // whereas MongoDB's nModified leaves out such no-op updates.
                        modified++;
                    }
                    else if (update.GetValue("upsert", false).ToBoolean())
                    {
                        if (!replacement.Contains("_id"))
                            replacement["_id"] = filter.GetValue("_id", ObjectId.GenerateNewId());
                        documents.Add(replacement);
                        upserted.Add(new BsonDocument { { "index", index }, { "_id", replacement["_id"] } });
                        n++;
                    }
                }
                var result = new BsonDocument { { "n", n }, { "nModified", modified }, { "ok", 1 } };
                if (upserted.Count > 0) result["upserted"] = upserted;
                return result;
            }

            foreach (BsonDocument delete in command["deletes"].AsBsonArray)
            {
                var filter = delete["q"].AsBsonDocument;
                var matching = documents.Where(d => Matches(d, filter)).ToList();
                if (delete.GetValue("limit", 0).ToInt32() == 1) matching = matching.Take(1).ToList();
                matching.ForEach(d => documents.Remove(d));
                n += matching.Count;
            }
            return new BsonDocument { { "n", n }, { "ok", 1 } };
        }
    }

    static bool Matches(BsonDocument document, BsonDocument filter) =>
        filter.All(e => document.TryGetValue(e.Name, out var value) && value.Equals(e.Value));

    static BsonDocument ReadDocument(BinaryReader reader)
    {
        int length = reader.ReadInt32();
        reader.BaseStream.Position -= 4;
        return BsonSerializer.Deserialize<BsonDocument>(reader.ReadBytes(length));
    }

    static string ReadCString(BinaryReader reader)
    {
        var bytes = new List<byte>();
        for (byte b; (b = reader.ReadByte()) != 0;) bytes.Add(b);
        return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
    }

    static void WriteHeader(BinaryWriter writer, int length, int responseTo, int opCode)
    {
        writer.Write(length);
        writer.Write(0); // requestID
        writer.Write(responseTo);
        writer.Write(opCode);
    }
}
