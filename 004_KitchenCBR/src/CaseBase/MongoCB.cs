/*
 * Stores and reads Solution cases in the MongoDB collection "cases" of database "casebase",
 * matching each case by its Guid. The constructor opens the client and collection once, and each
 * async method then queries or writes that one collection. Most methods rewrap driver errors
 * (MongoException) as IOException with the original as inner exception. StoreAsync rewraps only
 * MongoWriteException. TimeoutException is rethrown unchanged everywhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Driver;

namespace KitchenCBR.CaseBase
{
    /// <summary>
    /// Implementation of ICaseBase interface using MongoDB as datastorage
    /// </summary>
    public class MongoCB : ICaseBase
    {
        /// <summary>
        /// MongoDB client
        /// </summary>
        private readonly MongoClient client;

        /// <summary>
        /// MongoDB Caseoberservation collection
        /// </summary>
        private IMongoCollection<Solution> coll;

        public MongoCB(String mongoString)
        {
            client = new MongoClient(mongoString);
            // The database and collection names are fixed here, so every instance built with the
            // same connection string shares the same case data.
            coll = client.GetDatabase("casebase").GetCollection<Solution>("cases");
        }

        public async Task DeleteAsync(string guid)
        {
            try
            {
                DeleteResult del = await coll.DeleteOneAsync(s => s.Guid.Equals(guid));
                // DeleteOneAsync removes at most one match, so a count of zero means no case had
                // this guid; it is reported as FileNotFoundException, which the MongoException
                // handler does not catch.
                if (del.DeletedCount == 0)
                    throw new FileNotFoundException();
            }
            catch (MongoException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (TimeoutException)
            {
                throw;
            }
        }

        public async Task<List<Solution>> FindAllAsync(Expression<Func<Solution, bool>> expr)
        {
            try
            {
                var cursor = await coll.FindAsync(expr);
                return await cursor.ToListAsync();
            }
            catch (MongoException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (TimeoutException)
            {
                throw;
            }
        }

        public async Task<List<Solution>> GetAllAsync()
        {
            // An empty BsonDocument filter matches every document, so this returns the whole
            // collection.
            FilterDefinition<Solution> filter = new BsonDocument();

            try
            {
                var cursor = await coll.FindAsync(filter);
                return await cursor.ToListAsync();
            }
            catch (MongoException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (TimeoutException)
            {
                throw;
            }
        }

        public async Task<Solution> GetSolutionAsync(string guid)
        {
            try
            {
                var cursor = await coll.FindAsync(s => s.Guid.Equals(guid));
                // Gives the first matching case, or null when no case has this guid.
                return await cursor.FirstOrDefaultAsync();
            }
            catch (MongoException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (TimeoutException)
            {
                throw;
            }
        }

        public async Task<bool> StoreAsync(Solution solution)
        {
            try
            {
                // Update if key exists, else create new entry in caseBase
                solution.Validate();
                // Reached only if Validate did not throw; the result is never checked, so true is
                // returned whenever the write raises no exception.
                ReplaceOneResult res = await coll.ReplaceOneAsync(s => s.Guid.Equals(solution.Guid), solution, new UpdateOptions { IsUpsert = true });
                return true;
            }
            catch (MongoWriteException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
        }
    }
}
